/*
 * Plain holder pairing an integer index with a GameObject; it has no behaviour.
 */
using System;
using UnityEngine;
using System.Diagnostics;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;


public class CListViewItem
{
	public int m_Index;
	public GameObject m_GameObject;
}

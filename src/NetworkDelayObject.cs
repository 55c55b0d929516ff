/*
 * Records the time a network request began, for timeout checks.
 */
using UnityEngine;

public class NetworkDelayObject
{
    public System.DateTime time = Timef.time;
}

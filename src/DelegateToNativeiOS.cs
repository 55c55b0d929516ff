/*
 * Exposes the iOS system language, read from a native function linked into the app.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class DelegateToNativeiOS : MonoBehaviour {

	[DllImport ("__Internal")]
	private static extern IntPtr NativeGetSystemLang();

	public DelegateToNativeiOS() {
	}

	public static string GetSystemLang() {
		// Copies the returned native C string into a managed string, decoding it as ANSI text.
		return Marshal.PtrToStringAnsi(NativeGetSystemLang());
	}
}

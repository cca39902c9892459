// Stand-in for how Unity links iOS native plugins into "__Internal": DllImport("__Internal") is
// resolved to the App Store plugin stand-in (stubs/AppStore, built with gcc beside this assembly),
// and its UnitySendMessage calls reach the named object at the next frame. Not Unity's own code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	internal static class NativePlugins
	{
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void SendMessageFn(IntPtr obj, IntPtr method, IntPtr message);
		private delegate void SetSendMessageFn(SendMessageFn fn);

		private static readonly SendMessageFn _sendMessage = Receive;
		private static readonly Queue<string[]> _messages = new Queue<string[]>();
		private static IntPtr _library;

		internal static void Register()
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) Register(a);
			AppDomain.CurrentDomain.AssemblyLoad += (s, e) => Register(e.LoadedAssembly);
		}

		private static void Register(Assembly assembly)
		{
			if (assembly.GetName().Name != "Assembly-CSharp") return;
			NativeLibrary.SetDllImportResolver(assembly, (name, asm, path) => name == "__Internal" ? Load() : IntPtr.Zero);
		}

		private static IntPtr Load()
		{
			if (_library != IntPtr.Zero) return _library;
			_library = NativeLibrary.Load(Path.Combine(Path.GetDirectoryName(typeof(Engine).Assembly.Location), "libappstore.so"));
			IntPtr set = NativeLibrary.GetExport(_library, "UnityStub_SetSendMessage");
			Marshal.GetDelegateForFunctionPointer<SetSendMessageFn>(set)(_sendMessage);
			return _library;
		}

		private static void Receive(IntPtr obj, IntPtr method, IntPtr message)
		{
			_messages.Enqueue(new[] { Marshal.PtrToStringUTF8(obj), Marshal.PtrToStringUTF8(method), Marshal.PtrToStringUTF8(message) });
		}

		/// Delivers what the plugins sent since the last frame, as UnitySendMessage does.
		internal static void Deliver()
		{
			while (_messages.Count > 0)
			{
				string[] m = _messages.Dequeue();
				GameObject target = GameObject.Find(m[0]);
				if (target) target.SendMessage(m[1], m[2]);
			}
		}
	}
}

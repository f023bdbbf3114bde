// Stand-in for the phone's native controller layer, the "__Internal" functions ObtaNoController imports (PhoneNative.c
// passes each call here): whether the layer is enabled and a game connected, the strings the game sent that wait to be
// read, and a print of each string the phone sends. The Player feeds it (its `game` command).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;

namespace PhoneNative
{
	public static unsafe class PhoneLayer
	{
		static bool enabled, gameConnected, installed;
		static readonly Queue<string> fromGame = new Queue<string>();

		[DllImport("PhoneNative")]
		static extern void PhoneNativeInstall(delegate* unmanaged<void> setup, delegate* unmanaged<void> enable, delegate* unmanaged<void> disable,
			delegate* unmanaged<int> connectionStatus, delegate* unmanaged<byte*, void> sendString, delegate* unmanaged<byte*> getStringMessage);

		// Points the game's "__Internal" imports at the native stand-in, once a process.
		public static void Install(Assembly game)
		{
			if (installed)
			{
				return;
			}
			installed = true;
			NativeLibrary.SetDllImportResolver(game, (name, assembly, path) =>
				name == "__Internal" ? NativeLibrary.Load("PhoneNative", typeof(PhoneLayer).Assembly, null) : IntPtr.Zero);
			PhoneNativeInstall(&Setup, &Enable, &Disable, &ConnectionStatus, &SendString, &GetStringMessage);
		}

		// A game connects to the phone or leaves it.
		public static void Connect(bool connected)
		{
			gameConnected = connected;
			Engine.Print("phone layer: game " + (connected ? "connected" : "disconnected") + (enabled ? "" : " (layer not enabled)"));
		}

		// A string from the game, waiting for the controller to read it.
		public static void FromGame(string text)
		{
			fromGame.Enqueue(text);
		}

		[UnmanagedCallersOnly]
		static void Setup() { Engine.Print("phone layer: set up"); }

		[UnmanagedCallersOnly]
		static void Enable() { enabled = true; Engine.Print("phone layer: enabled"); }

		[UnmanagedCallersOnly]
		static void Disable() { enabled = false; Engine.Print("phone layer: disabled"); }

		// 1 while enabled and connected to a game.
		[UnmanagedCallersOnly]
		static int ConnectionStatus() { return enabled && gameConnected ? 1 : 0; }

		[UnmanagedCallersOnly]
		static void SendString(byte* str) { Engine.Print("phone sends " + Marshal.PtrToStringUTF8((IntPtr)str)); }

		// The oldest string from the game, else an empty one; the caller frees it.
		[UnmanagedCallersOnly]
		static byte* GetStringMessage() { return (byte*)Marshal.StringToCoTaskMemUTF8(fromGame.Count > 0 ? fromGame.Dequeue() : ""); }
	}
}

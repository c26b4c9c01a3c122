// Starts the app as the Android OS would: finds the MainLauncher activity in the app assembly,
// launches it through the stand-in (stubs/Android) and runs the UI loop until the app exits.
// Tablet by default; OBTARO_DEVICE=phone starts it as a phone, OBTARO_NETWORK=off offline.
using Android.StandIn;

var launcher = Host.FindLauncher (System.Reflection.Assembly.Load ("ObtaRo.Android"));
Host.Launch (launcher);
UiLoop.Main.Run ();

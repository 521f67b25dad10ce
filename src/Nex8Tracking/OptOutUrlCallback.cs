/*
 * Wraps a C# delegate as a Java object that implements the tracker's callback interface, so Java
 * can report the opt-out URL back to Unity.
 */
using UnityEngine;
using Nex8Tracking.Internal.Native.Android;


namespace Nex8Tracking {
	namespace Internal {
		namespace Native {
			namespace Android {
				//Callback wrapper of android callback interface.
				internal class OptOutUrlCallback : AndroidJavaProxy
				{
					const string Nex8TrackerCallbackClassName = "net.nex8.tracking.android.Nex8Tracker$Callback";

					System.Action<string> callback;

					public OptOutUrlCallback(System.Action<string> callback)
						: base(Nex8TrackerCallbackClassName) {
						this.callback = callback;
					}

					/// <summary>
					/// Java calls this by name through the proxy. It delivers the URL at most once.
					/// </summary>
					void onGetOptoutUrl(string url) {
						if (callback != null) {
							callback(url);
							callback = null;
						}
					}
				}
			}
		}
	}
}

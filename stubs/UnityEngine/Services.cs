// Stand-in for the Unity engine's device and service APIs (Analytics, Handheld, the Java bridge, screen capture),
// which cannot run here: with no device or service present they print what they are asked.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Debug.Log("Analytics.CustomEvent: " + customEventName + " " + Format(eventData));
		}

		public static void Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			var data = new Dictionary<string, object> {
				{ "amount", amount },
				{ "currency", currency },
				{ "receiptPurchaseData", receiptPurchaseData },
				{ "signature", signature },
			};
			Debug.Log("Analytics.Transaction: " + productId + " " + Format(data));
		}

		static string Format(IDictionary<string, object> data)
		{
			var sb = new StringBuilder("{");
			if(data != null) {
				foreach(KeyValuePair<string, object> pair in data) {
					if(sb.Length > 1) {
						sb.Append(", ");
					}
					sb.Append(pair.Key).Append('=').Append(Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
				}
			}
			return sb.Append('}').ToString();
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
	}
}

namespace AOT
{
	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type) { }
	}
}

namespace UnityEngine
{
	public enum AndroidActivityIndicatorStyle
	{
		Large = 0,
	}

	public static class Handheld
	{
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style)
		{
			Debug.Log("Handheld.SetActivityIndicatorStyle(" + style + ")");
		}
	}

	// A Java object by class name; calls on it are printed, as there is no Java side.
	public class AndroidJavaObject
	{
		internal string m_ClassName;

		public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }

		public void Call(string methodName, params object[] args)
		{
			var sb = new StringBuilder();
			if(args != null) {
				foreach(object arg in args) {
					if(sb.Length > 0) {
						sb.Append(", ");
					}
					sb.Append(FormatArg(arg));
				}
			}
			Debug.Log("AndroidJavaObject " + m_ClassName + "." + methodName + "(" + sb + ")");
		}

		// A static object field comes back as an object named after the field; other types as their default.
		public FieldType GetStatic<FieldType>(string fieldName)
		{
			if(typeof(FieldType) == typeof(AndroidJavaObject)) {
				return (FieldType)(object)new AndroidJavaObject(m_ClassName + "." + fieldName);
			}
			return default(FieldType);
		}

		static string FormatArg(object arg)
		{
			if(arg == null) {
				return "null";
			}
			if(arg is string s) {
				return "\"" + s + "\"";
			}
			if(arg is AndroidJavaObject o) {
				return o.m_ClassName;
			}
			if(arg is AndroidJavaProxy p) {
				return "proxy " + p.javaInterface.m_ClassName;
			}
			return Convert.ToString(arg, CultureInfo.InvariantCulture);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	// A C# object standing for a Java interface; the Java side reaches it through Invoke.
	public class AndroidJavaProxy
	{
		public readonly AndroidJavaClass javaInterface;

		public AndroidJavaProxy(string javaInterface) { this.javaInterface = new AndroidJavaClass(javaInterface); }

		// Calls this proxy's own method of that name and argument count, whatever its visibility.
		public virtual object Invoke(string methodName, object[] args)
		{
			if(args == null) {
				args = new object[0];
			}
			foreach(MemberInfo m in Host.Members(GetType(), methodName)) {
				if(m is MethodInfo method && method.GetParameters().Length == args.Length) {
					return method.Invoke(this, args);
				}
			}
			throw new MissingMethodException(GetType().Name, methodName);
		}
	}

	public static class ScreenCapture
	{
		// A valid 1x1 white PNG: there is no screen to capture.
		static readonly byte[] BlankPng = {
			0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
			0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x06, 0x00, 0x00, 0x00, 0x1F, 0x15, 0xC4,
			0x89, 0x00, 0x00, 0x00, 0x0B, 0x49, 0x44, 0x41, 0x54, 0x78, 0x9C, 0x63, 0xF8, 0x0F, 0x04, 0x00,
			0x09, 0xFB, 0x03, 0xFD, 0xFB, 0x5E, 0x6B, 0x2B, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E, 0x44,
			0xAE, 0x42, 0x60, 0x82,
		};

		// A relative name goes under Application.persistentDataPath.
		public static void CaptureScreenshot(string filename)
		{
			string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
			File.WriteAllBytes(path, BlankPng);
			Debug.Log("ScreenCapture.CaptureScreenshot: " + path);
		}
	}
}

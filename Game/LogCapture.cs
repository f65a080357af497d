/*
 * Captures the Android logcat for a number of seconds, prefixed with device info, and can upload
 * the text as ASCII to Firebase Storage. LogToFirebase runs LogCaptureRoutine on the scheduler's
 * coroutine runner; the routine appends one logcat snapshot per second to the shared m_logOutput
 * and then calls back. The callback builds the storage path, uploads when asked and passes the
 * path on. On start a hidden four-second capture runs without upload.
 */
using System;
using System.Collections;
using System.Text;
using Firebase.Storage;
using GameUtils;
using UnityEngine;

public class LogCapture : ProgressGameBase
{
	private static bool m_readingLog;

	public static string m_logOutput = string.Empty;

	private static AndroidJavaClass s_logCaptureClass;

	public override void ChildStart()
	{
		LogToFirebase(4, hidden: true, upload: false);
	}

	private static string _CaptureLog()
	{
		Debug.Log("Getting logcat");
		if (s_logCaptureClass == null)
		{
			s_logCaptureClass = new AndroidJavaClass("com.lanvivo.claimaddictlib.ClaimAddictionFragment");
		}
		return s_logCaptureClass.CallStatic<string>("captureLogCat");
	}

	/// <summary>
	/// When not hidden, a one-button dialog shows the seconds left and is dismissed at the end.
	/// m_logOutput is replaced at the start, so each capture discards earlier text.
	/// </summary>
	private static IEnumerator LogCaptureRoutine(int captureSeconds, bool hidden, Action onComplete)
	{
		DialogController controller = null;
		if (!hidden)
		{
			controller = DialogController.ShowDialog1Btn($"Capturing Log:{captureSeconds} seconds left", "Stop");
		}
		m_logOutput = "Device Info\n " + PrintDeviceInfo() + "\nEnd Device Info\n";
		WaitForSeconds wfs = new WaitForSeconds(1f);
		int seconds = 0;
		while (seconds < captureSeconds)
		{
			if (!m_readingLog)
			{
				m_readingLog = true;
				Debug.Log("Reading Log");
				m_logOutput = m_logOutput + _CaptureLog() + "\n";
				m_readingLog = false;
			}
			yield return wfs;
			seconds++;
			if (!hidden)
			{
				controller.m_messageLabel.text = $"Capturing Log:{captureSeconds - seconds} seconds left";
			}
		}
		if (!hidden)
		{
			controller.Dismiss();
		}
		Debug.Log("Completed Logging");
		onComplete();
		yield return 0;
	}

	public static StorageReference GetLogCaptureRef()
	{
		StorageReference storageReference = FirebaseStorage.DefaultInstance.GetReferenceFromUrl("gs://log-capture-bucket.example");
		GooglePlayLogin googlePlayLogin = Locator.Instance.Locate<GooglePlayLogin>();
		// The path is log_capture, then the signed-in user id or "unknown", then the UTC time down
		// to the second.
		storageReference = ((!googlePlayLogin || googlePlayLogin.User == null) ? storageReference.Child("log_capture").Child("unknown").Child(string.Empty + DateTime.UtcNow.ToString("yyyy_MM_dd_HH_mm_ss")) : storageReference.Child("log_capture").Child(googlePlayLogin.UserId).Child(string.Empty + DateTime.UtcNow.ToString("yyyy_MM_dd_HH_mm_ss")));
		return storageReference;
	}

	public static StorageReference GetLogCaptureDevLocalRef()
	{
		StorageReference storageReference = FirebaseStorage.DefaultInstance.GetReferenceFromUrl("gs://log-capture-bucket.example");
		// Commas, spaces, hyphens, asterisks and question marks become underscores so the model
		// forms one path segment.
		string deviceModel = SystemInfo.deviceModel.Replace(',', '_').Replace(' ', '_').Replace('-', '_')
			.Replace('*', '_')
			.Replace('?', '_');
		string region = PreciseLocale.GetRegion().Replace('-', '_');
		return storageReference.Child("log_capture").Child(region).Child(deviceModel)
			.Child(string.Empty + DateTime.UtcNow.ToString("yyyy_MM_dd_HH_mm_ss"));
	}

	public void DoLogToFirebase()
	{
		LogToFirebase();
	}

	public static void LogToFirebase(int forSeconds = 10, bool hidden = false, bool upload = true, Action<string> onComplete = null)
	{
		Debug.Log("Started Logging");
		Scheduler.Instance().StartCoroutine(LogCaptureRoutine(forSeconds, hidden, delegate
		{
			// Empty output is uploaded as "empty"; the reference is built and handed to onComplete
			// even when upload is false.
			if (m_logOutput == string.Empty)
			{
				m_logOutput = "empty";
			}
			StorageReference logCaptureRef = GetLogCaptureRef();
			if (upload)
			{
				Debug.Log("Uploading Logging: " + m_logOutput);
				byte[] bytes = Encoding.ASCII.GetBytes(m_logOutput);
				PersistenceController.UploadBytes(bytes, logCaptureRef);
			}
			onComplete?.Invoke(logCaptureRef.ToString());
		}));
	}
}

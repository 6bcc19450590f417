// CRIWARE file-system stand-in, file install part only: CriFsUtility.Install copies a file from a URL (http(s), after
// the REVOLVE_HOST_MAP rewrite of UnityEngine.StandIn.HostMap, or file://) or a local path to a local path, in the
// background, with the request members the game reads (isDone, progress, error, WaitForDone, Dispose).
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public static class CriFsUtility
{
	public static CriFsInstallRequest Install(string srcPath, string dstPath)
	{
		return new CriFsInstallRequest(srcPath, dstPath);
	}
}

public class CriFsInstallRequest : IDisposable
{
	static readonly HttpClient client = new HttpClient();

	volatile bool done;
	volatile float progressValue;

	public string sourcePath { get; private set; }
	public string destinationPath { get; private set; }
	public bool isDone { get { return done; } }
	public float progress { get { return progressValue; } }
	/// <summary>Null on success, else what went wrong.</summary>
	public string error { get; private set; }

	public CriFsInstallRequest(string srcPath, string dstPath)
	{
		sourcePath = srcPath;
		destinationPath = dstPath;
		Task.Run(() => Run());
	}

	async Task Run()
	{
		try
		{
			var uri = new Uri(UnityEngine.StandIn.HostMap.Rewrite(sourcePath), UriKind.RelativeOrAbsolute);
			if (uri.IsAbsoluteUri && (uri.Scheme == "http" || uri.Scheme == "https"))
			{
				using (var reply = await client.GetAsync(uri))
				{
					if (!reply.IsSuccessStatusCode)
						throw new IOException("HTTP " + (int)reply.StatusCode + " " + sourcePath);
					File.WriteAllBytes(destinationPath, await reply.Content.ReadAsByteArrayAsync());
				}
			}
			else
			{
				File.Copy(uri.IsAbsoluteUri ? uri.LocalPath : sourcePath, destinationPath, true);
			}
			progressValue = 1f;
		}
		catch (Exception e)
		{
			error = e.Message;
		}
		done = true;
	}

	public Coroutine WaitForDone(MonoBehaviour mb)
	{
		return mb.StartCoroutine(CheckDone());
	}

	IEnumerator CheckDone()
	{
		while (!done)
			yield return null;
	}

	public void Dispose()
	{
	}
}

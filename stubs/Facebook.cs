// Stand-in for the Facebook SDK (Facebook.Unity): no network. Login and share answer at once with a
// result made from what was asked; only a test's own call makes the next answer an error or cancelled.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
  public delegate void FacebookDelegate<T>(T result) where T : IResult;

  public interface IResult
  {
    string Error { get; }
    bool Cancelled { get; }
    string RawResult { get; }
  }

  public interface ILoginResult : IResult { }

  public interface IShareResult : IResult { }

  public static class FB
  {
    private static string nextError;
    private static bool nextCancelled;

    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }

    public static void Init()
    {
      IsInitialized = true;
      UnityEngine.Object.DontDestroyOnLoad(new GameObject("UnityFacebookSDKPlugin"));
    }

    public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
    {
      Result result = Answer("{\"granted_permissions\":\"" + string.Join(",", permissions) + "\"}");
      IsLoggedIn = result.RawResult != null;
      callback(result);
    }

    public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
    {
      callback(Answer("{\"shared\":\"" + contentURL + "\"}"));
    }

    public static void LogOut() { IsLoggedIn = false; }

    /// <summary>For tests: the next answer carries this error, or is cancelled.</summary>
    public static void SetNextAnswerForTest(string error, bool cancelled)
    {
      nextError = error;
      nextCancelled = cancelled;
    }

    private static Result Answer(string raw)
    {
      Result result = new Result { Error = nextError, Cancelled = nextCancelled, RawResult = nextError == null && !nextCancelled ? raw : null };
      nextError = null;
      nextCancelled = false;
      return result;
    }

    internal static void Reset()
    {
      IsInitialized = IsLoggedIn = nextCancelled = false;
      nextError = null;
    }

    private class Result : ILoginResult, IShareResult
    {
      public string Error { get; set; }
      public bool Cancelled { get; set; }
      public string RawResult { get; set; }
    }
  }
}

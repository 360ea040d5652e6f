/*
 * Talks to the game server over UnityWebRequest for sign-in, sign-up by email or by fbId,
 * sign-out, password reset, the initial room and its poster thumbnails. Every request goes through
 * WebRequestCoroutine, which either records a transport error in Error or passes the response to a
 * parser. Parsers copy the JSON error field into Error, and after a successful sign-in or sign-up
 * they store the Set-Cookie header. The session cookie is held in _cookie, and also in PlayerPrefs
 * when keepLogged was requested; it is sent with sign-out and initial-room requests.
 * GetInitialRoom must finish before LoadPosters, which reads the parsed room.
 */
using System;
using System.Collections;
using ServerCommunicationModels;
using UnityEngine; 
using UnityEngine.Networking;

namespace Managers
{
	public class ManagerServerCommunication : IManager
	{
	    /// <summary>
	    /// Read from the SERVER_URL environment variable on every access, with a built-in fallback.
	    /// The endpoint paths below are appended to it directly, so the base must end with a slash.
	    /// </summary>
	    private static string SERVER_URL => Environment.GetEnvironmentVariable("SERVER_URL") ?? "http://203.0.113.10/mobile/";
	    
	    private const string INIT_ROOM_URL = "room/initialRoom";
	    private const string SIGN_IN_URL = "signIn";
	    private const string SIGN_OUT_URL = "signOut";
	    private const string SIGN_UP_URL = "signUp";
	    private const string EMAIL = "email";
	    private const string PASSWORD = "password";
	    private const string COOKIE = "Cookie";
	    private const string FORGOT_PASSWORD_URL = "forgotPass";
	    private const string SET_COOKIE = "SET-COOKIE";
	    private const string FB_SECRET = "YOUR_FB_SECRET";
	    private const string FIELD_FB_ID = "fbId";
	    private const string FIELD_SECRET = "secret";
	    
	    private string _cookie;
	    private InitialRoom _room = new InitialRoom();
	    /// <summary>
	    /// Only SignIn sets this; both sign-up overloads reuse its last value when saving the
	    /// cookie.
	    /// </summary>
	    private bool _keepLogged = true;

	    /// <summary>
	    /// True when a cookie is persisted under the Cookie key, which only happens for a sign-in
	    /// or sign-up made while keepLogged is true.
	    /// </summary>
	    public bool SessionSaved                               {  get { return PlayerPrefs.HasKey(COOKIE);} }
	    /// <summary>
	    /// Error is not reset before a new request. A parser overwrites it, with null when the body
	    /// has no error, and a transport failure replaces it; otherwise the previous value remains.
	    /// </summary>
	    public bool IsError                                    { get { return !string.IsNullOrEmpty(Error); } }
	    public string Error                                    { get; private set; }

	    /// <summary>
	    /// Restores a persisted cookie so GetInitialRoom and SignOut can send it without a new
	    /// sign-in.
	    /// </summary>
	    public void Init()
	    {
	        if (PlayerPrefs.HasKey(COOKIE))
	            _cookie = PlayerPrefs.GetString(COOKIE);
	    }

	    public void Dispose()
	    {
	        
	    }

	    public IEnumerator SignIn(string email, string password, bool keepLogged)
	    {
	        _keepLogged = keepLogged;
	        WWWForm form = new WWWForm();
	        form.AddField(EMAIL, email);
	        form.AddField(PASSWORD, password);

	        UnityWebRequest request = UnityWebRequest.Post(SERVER_URL + SIGN_IN_URL, form);
            yield return WebRequestCoroutine(request, ParseSignInResponse);
        }

	    public IEnumerator SignOut()
	    {
	        UnityWebRequest request = UnityWebRequest.Get(SERVER_URL + SIGN_OUT_URL);
	        request.SetRequestHeader(COOKIE, _cookie);
	        yield return WebRequestCoroutine(request, ParseSignOutResponse);
        }          
                
	    public IEnumerator SignUp(string email, string password)
	    {       
	        WWWForm form = new WWWForm();
            form.AddField(EMAIL, email);
            form.AddField(PASSWORD, password);

            UnityWebRequest request = UnityWebRequest.Post(SERVER_URL + SIGN_UP_URL, form);
            yield return WebRequestCoroutine(request, ParseSignInResponse);
	    }
	    
	    
	    /// <summary>
	    /// Sends the fbId together with the FB_SECRET constant as "secret" to the same sign-up
	    /// endpoint, and parses the reply like a sign-in.
	    /// </summary>
	    public IEnumerator SignUp(string fbId)
	    {       
	        WWWForm form = new WWWForm();
            form.AddField(FIELD_FB_ID, fbId);
            form.AddField(FIELD_SECRET, FB_SECRET);

            UnityWebRequest request = UnityWebRequest.Post(SERVER_URL + SIGN_UP_URL, form);
            yield return WebRequestCoroutine(request, ParseSignInResponse);
	    }

	    public IEnumerator ResetPassword(string email)
	    {
	        WWWForm form = new WWWForm();
	        form.AddField(EMAIL, email);
	        UnityWebRequest request = UnityWebRequest.Post(SERVER_URL + FORGOT_PASSWORD_URL, form);
	        yield return WebRequestCoroutine(request, ParseForgotPasswordResponse);
	    }
	    
	    public IEnumerator GetInitialRoom()
	    {
	        UnityWebRequest request = UnityWebRequest.Get(SERVER_URL + INIT_ROOM_URL);
	        request.SetRequestHeader(COOKIE, _cookie);

	        yield return WebRequestCoroutine(request, ParseInitialRoomResponse);
	    }

	    /// <summary>
	    /// Downloads each content item's thumbnail in order and calls setPosterContent once per
	    /// item. When a download fails, the texture passed is null. The room is dropped afterwards.
	    /// </summary>
	    public IEnumerator LoadPosters(Action<Texture2D, PosterContent> setPosterContent)
	    {
	        foreach (var poster in _room.contentItems)
	        {
	            UnityWebRequest request = UnityWebRequest.GetTexture(poster.thumbnail);
	            yield return request.Send();

	            Texture2D thumbnail = null;
	            if (request.isError)
	            {
	                Debug.LogError(request.error);
	            }
	            else
	            {
	                thumbnail = ((DownloadHandlerTexture) request.downloadHandler).texture;
	            }

	            setPosterContent(thumbnail, poster);
	            request.Dispose();
	        }
	        
	        _room = null;
	    }

	    #region [Parsers]

	    private void ParseSignOutResponse(UnityWebRequest response)
	    {
	        ParseResponse<SimpleResponse>(response.downloadHandler.text);
	        if(string.IsNullOrEmpty(Error))
	            ClearCookie();
	    }

	    private void ParseForgotPasswordResponse(UnityWebRequest response)
	    {
	        ParseResponse<SimpleResponse>(response.downloadHandler.text);
	    }
	    
	    /// <summary>
	    /// Shared by sign-in and both sign-up overloads. The cookie is saved only when the body
	    /// parsed and carried no error.
	    /// </summary>
	    private void ParseSignInResponse(UnityWebRequest response)
	    {
	        ParseResponse<SignIn>(response.downloadHandler.text);
	        if (string.IsNullOrEmpty(Error))
	        {
	            var cookie = response.GetResponseHeader(SET_COOKIE);
	            SaveCookie(cookie); 
	        }
	    }

	    private void ParseInitialRoomResponse(UnityWebRequest response)
	    {
	        _room = ParseResponse<InitialRoom>(response.downloadHandler.text);
	    }

	    #endregion
	    

	    #region [Saving and load cookie]
	    /// <summary>
	    /// With keepLogged false, the cookie is kept in memory only and any cookie persisted
	    /// earlier is deleted.
	    /// </summary>
	    private void SaveCookie(string cookie)
	    {
	        if(_keepLogged)
	            PlayerPrefs.SetString(COOKIE, cookie);
	        else
	        {
	            if(PlayerPrefs.HasKey(COOKIE))
	                PlayerPrefs.DeleteKey(COOKIE);
	        }
	        _cookie = cookie;
	    }

	    private void ClearCookie()
	    {
	        _cookie = null;
	        PlayerPrefs.DeleteKey(COOKIE);
	    }
	    #endregion

	    #region [Helper methods]
	    /// <summary>
	    /// A JSON parse exception sets Error to "Exception! " plus the message and also wipes the
	    /// session cookie. A parsed body with no error field leaves Error null.
	    /// </summary>
	    private T ParseResponse<T>(string text) where T : SimpleResponse
	    {
	        try
	        {
	            var result = JsonUtility.FromJson<T>(text);
	            Error = result.error;
	            return result;	
	        }
	        catch (Exception e)
	        {
	           Error = "Exception! " + e.Message;
               ClearCookie();
	           return null;
	        }
	    }
        
	    /// <summary>
	    /// Only a transport error (request.isError) skips the callback. The request is disposed in
	    /// both branches, after the callback has returned.
	    /// </summary>
	    private IEnumerator WebRequestCoroutine(UnityWebRequest request, Action<UnityWebRequest> successCallback)
	    {
	        yield return request.Send();

	        if (request.isError)
	        {
	            Error = request.error;
	            Debug.LogError(request.error);
	        }
	        else
	        {
	            successCallback.Invoke(request);	            
	        }
	        request.Dispose();
	    }
	    #endregion
    }
}

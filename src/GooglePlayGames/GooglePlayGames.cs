/*
 * Internal contracts: a progress-report delegate with a completion callback, and a client
 * implementation that builds a platform configuration and a token client. The token client returns
 * email and access token directly but delivers the id token through a callback.
 */
using System;

using Com.Google.Android.Gms.Common.Api;


namespace GooglePlayGames
{
    internal delegate void ReportProgress(string id, double progress, System.Action<bool> callback);
    
    internal interface IClientImpl
    {
        GooglePlayGames.Native.PInvoke.PlatformConfiguration 
            CreatePlatformConfiguration();

        TokenClient CreateTokenClient(bool reset);
    }

    internal interface TokenClient
    {
        String GetEmail();

        String GetAccessToken();

        void GetIdToken(String serverClientId, Action<String> idTokenCallback);

        void SetRationale(String rationale);
    }

}

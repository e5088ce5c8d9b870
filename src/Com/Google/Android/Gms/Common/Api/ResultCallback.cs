/*
 * Generic callback interface whose onResult receives a value constrained to Result.
 */
namespace Com.Google.Android.Gms.Common.Api
{
	public interface ResultCallback<R> where R: global::Com.Google.Android.Gms.Common.Api.Result
	{	
        void onResult( R result);
        
	}
}

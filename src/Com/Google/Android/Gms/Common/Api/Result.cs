/*
 * Declares a result interface whose single member returns a Status.
 */
namespace Com.Google.Android.Gms.Common.Api
{
	public interface Result
	{	
        Com.Google.Android.Gms.Common.Api.Status getStatus();
        
	}
}

// Stand-in for the engine's WWW and WWWForm: real HTTP through HttpClient on a background task; "file://" URLs and
// plain paths are read from disk at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly StringBuilder _fields = new StringBuilder();

		public void AddField( string fieldName, string value )
		{
			if( _fields.Length > 0 ) _fields.Append( '&' );
			_fields.Append( Uri.EscapeDataString( fieldName ) ).Append( '=' ).Append( Uri.EscapeDataString( value ?? string.Empty ) );
		}

		public void AddField( string fieldName, int i ) { AddField( fieldName, i.ToString() ); }

		/// <summary>The fields, application/x-www-form-urlencoded.</summary>
		public byte[] data { get { return Encoding.UTF8.GetBytes( _fields.ToString() ); } }

		public Dictionary< string, string > headers
		{
			get { return new Dictionary< string, string > { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}

	/// <summary>Yielded, the coroutine waits until isDone; isDone also turns true for code that spins on it.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient _client = new HttpClient();

		readonly Dictionary< string, string > _headers = new Dictionary< string, string >( StringComparer.OrdinalIgnoreCase );
		volatile bool _done;
		byte[] _bytes;
		string _error;
		AssetBundle _assetBundle;

		public string url { get; private set; }

		public WWW( string url ) : this( url, null, null ) { }

		/// <summary>Posts the form's fields.</summary>
		public WWW( string url, WWWForm form ) : this( url, form.data, form.headers ) { }

		WWW( string url, byte[] postData, Dictionary< string, string > headers )
		{
			this.url = url;
			// A local read ends at once (never awaits), so how fast frames run can't race it.
			if( url.StartsWith( "file://", StringComparison.OrdinalIgnoreCase ) || !url.Contains( "://" ) ) Fetch( postData, headers );
			else Task.Run( () => Fetch( postData, headers ) );
		}

		public bool isDone { get { return _done; } }
		public override bool keepWaiting { get { return !_done; } }
		public string error { get { return _done ? _error : null; } }
		public byte[] bytes { get { return _done && _bytes != null ? _bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString( bytes ).TrimStart( '\uFEFF' ); } }

		/// <summary>"STATUS" is the status line (e.g. "HTTP/1.1 200 OK"; empty when nothing answered), "ERROR" the failure.</summary>
		public Dictionary< string, string > responseHeaders
		{
			get { return _done ? _headers : new Dictionary< string, string >(); }
		}

		/// <summary>The downloaded bytes read as a bundle of the stand-in's format.</summary>
		public AssetBundle assetBundle
		{
			get
			{
				if( _assetBundle == null && _done && _bytes != null ) _assetBundle = AssetBundle.FromBytes( _bytes, Path.GetFileName( url ) );
				return _assetBundle;
			}
		}

		public void Dispose()
		{
		}

		async Task Fetch( byte[] postData, Dictionary< string, string > headers )
		{
			try
			{
				if( url.StartsWith( "file://", StringComparison.OrdinalIgnoreCase ) || !url.Contains( "://" ) )
				{
					string path = url.Contains( "://" ) ? new Uri( url ).LocalPath : url;
					if( File.Exists( path ) )
					{
						_bytes = File.ReadAllBytes( path );
						_headers["STATUS"] = "HTTP/1.1 200 OK";
					}
					else
					{
						Fail( "HTTP/1.1 404 Not Found", "Couldn't open file " + path );
					}
					return;
				}
				HttpRequestMessage request = new HttpRequestMessage( postData == null ? HttpMethod.Get : HttpMethod.Post, url );
				if( postData != null )
				{
					request.Content = new ByteArrayContent( postData );
					foreach( KeyValuePair< string, string > h in headers )
					{
						if( !request.Headers.TryAddWithoutValidation( h.Key, h.Value ) ) request.Content.Headers.TryAddWithoutValidation( h.Key, h.Value );
					}
				}
				using( HttpResponseMessage response = await _client.SendAsync( request ) )
				{
					_bytes = await response.Content.ReadAsByteArrayAsync();
					foreach( KeyValuePair< string, IEnumerable< string > > h in response.Headers ) _headers[h.Key] = string.Join( ", ", h.Value );
					foreach( KeyValuePair< string, IEnumerable< string > > h in response.Content.Headers ) _headers[h.Key] = string.Join( ", ", h.Value );
					string code = (int)response.StatusCode + " " + response.ReasonPhrase;
					_headers["STATUS"] = "HTTP/" + response.Version + " " + code;
					if( !response.IsSuccessStatusCode ) Fail( _headers["STATUS"], code );
				}
			}
			catch( Exception e )
			{
				Fail( string.Empty, e.Message );
			}
			finally
			{
				_done = true;
			}
		}

		void Fail( string status, string error )
		{
			_error = error;
			_headers["STATUS"] = status;
			_headers["ERROR"] = error;
		}
	}
}

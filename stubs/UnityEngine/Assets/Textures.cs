// Stand-in for the engine's textures and sprites: nothing is drawn, sizes are kept, and a texture encodes as a blank PNG.
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public TextureFormat format { get; private set; }

		Texture2D() : this( 1, 1 ) { }

		public Texture2D( int width, int height ) : this( width, height, TextureFormat.RGBA32, true ) { }

		public Texture2D( int width, int height, TextureFormat format, bool mipmap )
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}

		/// <summary>Nothing is rendered, so the pixels stay blank.</summary>
		public void ReadPixels( Rect source, int destX, int destY )
		{
		}

		/// <summary>A valid PNG of the texture's size with every pixel blank (black, and clear when it has alpha).</summary>
		public byte[] EncodeToPNG()
		{
			bool alpha = format != TextureFormat.RGB24;
			int w = System.Math.Max( width, 1 ), h = System.Math.Max( height, 1 ), rowBytes = w * ( alpha ? 4 : 3 ) + 1;
			MemoryStream png = new MemoryStream();
			png.Write( new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8 );
			byte[] header = new byte[13];
			WriteInt( header, 0, w );
			WriteInt( header, 4, h );
			header[8] = 8;
			header[9] = (byte)( alpha ? 6 : 2 );
			WriteChunk( png, "IHDR", header );
			MemoryStream data = new MemoryStream();
			using( ZLibStream z = new ZLibStream( data, CompressionLevel.Optimal, true ) )
			{
				// Each row is a filter byte (0) and zero pixel bytes.
				byte[] row = new byte[rowBytes];
				for( int y = 0; y < h; y++ ) z.Write( row, 0, row.Length );
			}
			WriteChunk( png, "IDAT", data.ToArray() );
			WriteChunk( png, "IEND", new byte[0] );
			return png.ToArray();
		}

		static void WriteInt( byte[] b, int at, int v )
		{
			b[at] = (byte)( v >> 24 ); b[at + 1] = (byte)( v >> 16 ); b[at + 2] = (byte)( v >> 8 ); b[at + 3] = (byte)v;
		}

		static void WriteChunk( Stream s, string type, byte[] data )
		{
			byte[] b = new byte[data.Length + 12];
			WriteInt( b, 0, data.Length );
			for( int i = 0; i < 4; i++ ) b[4 + i] = (byte)type[i];
			data.CopyTo( b, 8 );
			uint crc = 0xFFFFFFFF;
			for( int i = 4; i < b.Length - 4; i++ )
			{
				crc ^= b[i];
				for( int k = 0; k < 8; k++ ) crc = ( crc & 1 ) != 0 ? ( crc >> 1 ) ^ 0xEDB88320 : crc >> 1;
			}
			WriteInt( b, b.Length - 4, (int)~crc );
			s.Write( b, 0, b.Length );
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public int depth { get; private set; }

		public RenderTexture( int width, int height, int depth )
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}
	}

	public class Sprite : Object
	{
	}
}

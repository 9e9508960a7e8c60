/*
 * Line-based reading and writing of single-byte-codepage text files, Windows-1252 by default with
 * 437 selectable. Reader walks the file byte by byte, splits lines only on CR LF and decodes each
 * line with the chosen codepage. Writer encodes each string and ends it with CR LF. Each wraps a
 * FileStream opened in its constructor and released by Dispose. Codepage must be set before
 * reading or writing to take effect.
 */
using System;
using System.IO;
using System.Text;

namespace ZallaFen
{
	public class AnsiFileHandler
	{
		public enum enuCodepages 
		{
			windows_1252 = 1252,
			german_437 = 437
		}
		#region constructer
		public AnsiFileHandler()
		{
		}
		#endregion

		#region class Reader
		public class Reader
		{
			#region declarations
			const byte EOF = 0x1A;
			const byte CR = 0x0D;
			const byte LF = 0x0A;

			private BinaryReader mBinReader;
			private long	mlFileLength;
			private int		miBytesRead;
			private	enuCodepages miCodepage = enuCodepages.windows_1252;
			#endregion

			#region constructor
			public Reader(string path)
			{
				System.IO.FileInfo	fil = new FileInfo(path);
				FileStream fil2 = new FileStream(path, FileMode.Open, FileAccess.Read);
				this.mBinReader = new BinaryReader(fil2);
				this.mlFileLength = fil.Length;
			}
			#endregion

			#region properties
			public enuCodepages Codepage 
			{
				get 
				{
					return this.miCodepage;
				}
				set 
				{
					this.miCodepage = value;
				}
			}

			public long FileLength 
			{
				get 
				{
					return this.mlFileLength;
				}
			}
			#endregion

			#region events
			public void Dispose()
			{
				try 
				{
					if (mBinReader != null)
						this.mBinReader.Close();
				}
				catch {}
				GC.SuppressFinalize(this);
			}
			#endregion

			#region methods
			public string ReadLine()
			{
				try
				{
					byte[] byt = new byte[4096];
					int i = 0;
					// The consumed byte count is compared with the length taken at construction;
					// null marks the end of file for loops such as IniFileHandler.Read.
					if (miBytesRead >= this.mlFileLength)
						return null;
					while (miBytesRead < this.mlFileLength)
					{
						byte x = this.mBinReader.ReadByte();
						// Only CR directly followed by LF ends a line, and both are dropped; a
						// lone CR or LF stays in the line text.
						if ((x == CR) && (this.mBinReader.PeekChar() == LF))
						{
							x = this.mBinReader.ReadByte();
							miBytesRead+=2;
							break;
						}	
						else
						{
							// The buffer starts at 4096 bytes and doubles, so a 5000-byte line
							// grows it to 8192.
							if (i == byt.Length)
							{
								Array.Resize(ref byt, byt.Length * 2);
							}
							byt[i] = x;
							miBytesRead++;
							i++;
						}
					} 
					// Only the i bytes collected are decoded; a last line without CR LF is still
					// returned, and an empty line gives an empty string.
					return System.Text.Encoding.GetEncoding((int) this.Codepage).GetString(byt, 0, i);
				}
				catch (Exception )
				{
					throw;
				}
			}
			#endregion
		}
		#endregion // class Reader

		#region class Writer
		public class Writer
		{
			#region declarations
			const byte CR = 0x0D;
			const byte LF = 0x0A;

			private BinaryWriter mBinWriter;
			private	enuCodepages miCodepage = enuCodepages.windows_1252;
			#endregion

			#region constructor
			public Writer(string path)
			{
				FileStream fil2 = new FileStream(path, FileMode.Create, FileAccess.Write);
				this.mBinWriter = new BinaryWriter(fil2);
			}
			public Writer(string path, FileMode mode)
			{
				// The mode lets callers append, as ConnectionsFileHandler does.
				FileStream fil2 = new FileStream(path, mode, FileAccess.Write);
				this.mBinWriter = new BinaryWriter(fil2);
			}
			#endregion

			#region properties
			public enuCodepages Codepage 
			{
				get 
				{
					return this.miCodepage;
				}
				set 
				{
					this.miCodepage = value;
				}
			}
			#endregion

			#region events
			public void Dispose()
			{
				try 
				{
					if (mBinWriter != null)
					{
						this.mBinWriter.Flush();
						this.mBinWriter.Close();
					}
				}
				catch {}
				GC.SuppressFinalize(this);
			}
			#endregion

			#region methods
			public void WriteLine(string rec)
			{
				// No byte order mark is written, and CR LF are raw bytes regardless of codepage.
				byte[] byt = System.Text.Encoding.GetEncoding((int) this.Codepage).GetBytes(rec);
				this.mBinWriter.Write(byt);
				this.mBinWriter.Write(CR);
				this.mBinWriter.Write(LF);
			}
			#endregion
		}
		#endregion // class Writer
	}
}

using System.IO;
using System.Reflection;

namespace ZallaFen
{
	public class Routines
	{
		/// <summary>
		/// Name of the running program without extension
		/// </summary>
		public static string AppBaseName()
		{
			Assembly asm = Assembly.GetEntryAssembly();
			if (asm == null)
				asm = Assembly.GetExecutingAssembly();
			return Path.GetFileNameWithoutExtension(asm.Location);
		}
	}
}

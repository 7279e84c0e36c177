// Stand-in for Java's java.io.File and FileOutputStream: a path and a real file on the host.
namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File (string path) { AbsolutePath = System.IO.Path.GetFullPath (path); }

		public string AbsolutePath { get; private set; }
	}

	public class FileOutputStream : Java.Lang.Object
	{
		readonly System.IO.FileStream _fs;

		public FileOutputStream (string name) { _fs = new System.IO.FileStream (name, System.IO.FileMode.Create, System.IO.FileAccess.Write); }

		public void Write (byte[] buffer, int offset, int count) { _fs.Write (buffer, offset, count); }
		public void Flush () { _fs.Flush (); }
		public void Close () { _fs.Dispose (); }
		public override void Dispose () { _fs.Dispose (); }
	}
}

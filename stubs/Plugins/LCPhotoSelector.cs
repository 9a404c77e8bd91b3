// Stand-in for the LCPhotoSelector photo-picker plug-in: there is no photo library; the picked
// photo is the image file named by SourceImage (the host's --photo option). Start copies it to the
// cache path it is given; with no file named the pick counts as cancelled, and a named file that is
// not there finishes the pick without a cache file, as a device's picker can.
using System.IO;

public static class LCPhotoSelector
{
	public static string SourceImage;
	private static bool _finished;
	private static bool _cancelled;
	private static bool _created;

	public static void SetCacheSize(int width, int height) { }

	public static bool Start(string cachePath)
	{
		_finished = true;
		_cancelled = string.IsNullOrEmpty(SourceImage);
		_created = false;
		if (!_cancelled && File.Exists(SourceImage))
		{
			File.Copy(SourceImage, cachePath, true);
			_created = true;
		}
		return true;
	}

	public static bool IsFinish() { return _finished; }

	public static bool IsCancel() { return _cancelled; }

	public static bool IsCacheCreated() { return _created; }

	public static void Release()
	{
		_finished = false;
		_cancelled = false;
		_created = false;
	}
}

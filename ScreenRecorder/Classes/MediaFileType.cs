/*
 * Kinds of media file, with None as the zero default.
 */
namespace ScreenRecorder.Classes
{
    public enum MediaFileType
    {
        None = 0,
        Image = 1,
        Video = 2,
        Audio = 3
    }
}

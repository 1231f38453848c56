/*
 * Wraps an NAudio WaveStream so reads rewind to the start at end of data, giving endless playback
 * while EnableLooping is true; format, length and position pass straight through to the source.
 */
using NAudio.Wave;


namespace ScreenRecorder.Classes
{
  /// <summary>
  /// 无限循环的流
  /// </summary>
  public class LoopStream : WaveStream
  {
    private readonly WaveStream sourceStream;

    public LoopStream(WaveStream sourceStream)
    {
      this.sourceStream = sourceStream;
      this.EnableLooping = true;
    }

    public bool EnableLooping { get; set; }

    public override WaveFormat WaveFormat
    {
      get { return sourceStream.WaveFormat; }
    }

    public override long Length
    {
      get { return sourceStream.Length; }
      //获取音频文件长度
    }

    public override long Position
    {
      get
      {
        return sourceStream.Position;
      }
      set
      {
        sourceStream.Position = value;
      }
    }

    /// <summary>
    /// Keeps reading until count bytes are filled, rewinding the source at its end; e.g. a 100-byte
    /// source at position 90 with count 30 reads 10, gets 0, rewinds, reads 20 and returns 30.
    /// </summary>
    public override int Read(byte[] buffer, int offset, int count)
    {
      int totalBytesRead = 0;

      while (totalBytesRead < count)
      {
        int bytesRead = sourceStream.Read(buffer, offset + totalBytesRead, count - totalBytesRead);
        if (bytesRead == 0)
        {
          // A zero read at position 0 means the source yields nothing, so rewinding would spin
          // forever; with looping off, a short count is returned instead.
          if (sourceStream.Position == 0 || !this.EnableLooping)
          {
            // error in stream or no looping desired
            break;
          }
          // loop
          sourceStream.Position = 0;
        }
        totalBytesRead += bytesRead;
      }
      return totalBytesRead;
    }
  }
}

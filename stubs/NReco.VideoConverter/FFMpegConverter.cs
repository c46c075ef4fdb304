// Stand-in for the NReco.VideoConverter package, which is not served here. It converts for real by
// running the ffmpeg program found on the PATH (Debian's ffmpeg), with the members the program calls.
using System;
using System.Diagnostics;

namespace NReco.VideoConverter
{
    public class FFMpegConverter
    {
        /// <summary>
        /// Converts inputFile into outputFile in the given format. Throws when ffmpeg fails, so the
        /// caller keeps its source file. Backslashes become '/' because a child process does not
        /// get Mono's path mapping.
        /// </summary>
        public void ConvertMedia(string inputFile, string outputFile, string outputFormat)
        {
            ProcessStartInfo info = new ProcessStartInfo("ffmpeg",
                "-nostdin -loglevel error -y -i \"" + inputFile.Replace('\\', '/') + "\" -f " + outputFormat +
                " \"" + outputFile.Replace('\\', '/') + "\"");
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            using (Process ffmpeg = Process.Start(info))
            {
                string error = ffmpeg.StandardError.ReadToEnd();
                ffmpeg.WaitForExit();
                if (ffmpeg.ExitCode != 0)
                {
                    throw new Exception("ffmpeg exited with code " + ffmpeg.ExitCode + ": " + error);
                }
            }
        }
    }
}

/*
 * Runs the built program end to end against the shared obnoto database. Each test registers one
 * Imei in tblcamera_opt, copies the output folder into a fresh temporary folder and lays out
 * device folders there. It then starts the program under mono and polls its output or the folders
 * until the expected sign appears or 60 seconds pass. The assertions then check what was removed,
 * kept or converted.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace Project_Insert_Data.Tests
{
    /// <summary>
    /// Runs the built program as a user does, in a temporary copy of its output folder, until the
    /// results show, then ends it.
    /// </summary>
    public class ProgramTests
    {
        static readonly string Today = DateTime.Now.ToString("yyyyMMdd");

        static string NewCopy(string imei, int storage)
        {
            // Emptying the table first leaves exactly one registered Imei, so every other device
            // folder counts as unregistered.
            Database.Run("DELETE FROM tblcamera_opt");
            Database.Run("INSERT INTO tblcamera_opt (Imei, storage) VALUES (@p0, @p1)", imei, storage);
            string dir = Path.Combine(Path.GetTempPath(), "Project_Insert_Data." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Each run gets its own copy of the program, its config and libraries, so a test can
            // edit the config or lose folders freely.
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
            {
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            }
            return dir;
        }

        static void RunUntil(string dir, Func<string, bool> done)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "Project_Insert_Data.exe");
            info.WorkingDirectory = dir;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            // MONO_IOMAP=all lets mono resolve Windows-style paths and names without regard to
            // case.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            StringBuilder output = new StringBuilder();
            using (Process program = Process.Start(info))
            {
                program.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
                program.BeginOutputReadLine();
                Stopwatch watch = Stopwatch.StartNew();
                // Checks every 200 ms. After 60 seconds the program is ended anyway and the
                // assertions decide the result.
                while (watch.Elapsed < TimeSpan.FromSeconds(60) && !done(output.ToString()))
                {
                    Thread.Sleep(200);
                }
                program.Kill();
                program.WaitForExit();
            }
        }

        [Fact]
        public void Purge_DeletesFoldersOfUnregisteredDevicesOnly()
        {
            string dir = NewCopy("351001", 3);
            Directory.CreateDirectory(Path.Combine(dir, "351001"));
            Directory.CreateDirectory(Path.Combine(dir, "Source"));
            Directory.CreateDirectory(Path.Combine(dir, "999999", "Video"));

            // The run is done once the 999999 folder, whose Imei is not registered, is gone. The
            // registered 351001 folder and the Source folder must remain.
            RunUntil(dir, output => !Directory.Exists(Path.Combine(dir, "999999")));

            Assert.False(Directory.Exists(Path.Combine(dir, "999999")));
            Assert.True(Directory.Exists(Path.Combine(dir, "351001")));
            Assert.True(Directory.Exists(Path.Combine(dir, "Source")));
        }

        [Fact]
        public void Purge_KeepsEveryFolderWhileNoDeviceListHasLoaded()
        {
            string dir = NewCopy("351001", 3);
            string config = Path.Combine(dir, "Project_Insert_Data.exe.config");
            // Changing port=3306 to port=1 in the copied config leaves the program unable to reach
            // the database, so no device list loads.
            File.WriteAllText(config, File.ReadAllText(config).Replace("port=3306", "port=1"));
            Directory.CreateDirectory(Path.Combine(dir, "351001"));
            Stopwatch loaded = new Stopwatch();

            // The stopwatch starts when "Load device" first shows, and the run ends two seconds
            // later. That gives a purge pass time to run, and it must not touch the registered
            // folder.
            RunUntil(dir, output => { if (output.Contains("Load device")) loaded.Start(); return loaded.ElapsedMilliseconds > 2000; });

            Assert.True(Directory.Exists(Path.Combine(dir, "351001")));
        }

        [Fact]
        public void Convert_TurnsTodaysAviIntoMp4_AndKeepsAFileThatIsNoVideo()
        {
            string dir = NewCopy("351002", 3);
            string today = Path.Combine(dir, "351002", "Video", Today);
            Directory.CreateDirectory(today);
            // The lavfi testsrc source writes a real one-second 64x48 AVI at 5 frames per second,
            // while broken.avi holds only text.
            Process ffmpeg = Process.Start("ffmpeg", "-nostdin -loglevel error -f lavfi -i testsrc=duration=1:size=64x48:rate=5 \"" + Path.Combine(today, "clip.avi") + "\"");
            ffmpeg.WaitForExit();
            File.WriteAllText(Path.Combine(today, "broken.avi"), "no video");

            RunUntil(dir, output => output.Contains("Work completed!"));

            // The clip becomes clip.mp4 and its AVI is removed, while the text file, which cannot
            // be converted, stays as broken.avi.
            Assert.True(File.Exists(Path.Combine(today, "clip.mp4")));
            Assert.False(File.Exists(Path.Combine(today, "clip.avi")));
            Assert.True(File.Exists(Path.Combine(today, "broken.avi")));
        }

        [Fact]
        public void Retention_KeepsTheLastStorageDaysInVideoAndImage()
        {
            // With storage 2 and folders for today and the two days before, the two newest days
            // survive in both Video and Image and the oldest is deleted.
            string dir = NewCopy("351003", 2);
            string yesterday = DateTime.Now.AddDays(-1).ToString("yyyyMMdd");
            string older = DateTime.Now.AddDays(-2).ToString("yyyyMMdd");
            foreach (string kind in new[] { "Video", "Image" })
            {
                foreach (string day in new[] { Today, yesterday, older })
                {
                    Directory.CreateDirectory(Path.Combine(dir, "351003", kind, day));
                }
            }

            RunUntil(dir, output => output.Contains("Waiting delete"));

            foreach (string kind in new[] { "Video", "Image" })
            {
                Assert.True(Directory.Exists(Path.Combine(dir, "351003", kind, Today)));
                Assert.True(Directory.Exists(Path.Combine(dir, "351003", kind, yesterday)));
                Assert.False(Directory.Exists(Path.Combine(dir, "351003", kind, older)));
            }
        }
    }
}

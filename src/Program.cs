/*
 * Runs a console service that keeps per-device folders under the application's base directory in
 * line with a camera device list loaded from a database. Main loads the list through getDevice and
 * starts a conversion thread and a retention thread. It then reloads the list in a loop with a
 * three-minute pause and deletes top-level folders that match no device Imei. The conversion
 * thread scans each device's Video folder for the current day and hands each .avi file to up to
 * five worker threads, which convert it to .mp4 with FFMpegConverter and delete the source. Once
 * per day, the retention thread deletes each device's Video and Image subfolders whose names fall
 * outside its storage day window. All threads share the device lists and worker counters as static
 * fields, and the loops only act once a non-empty list has been loaded.
 */
using NReco.VideoConverter;
using Project_Insert_Data.Models;
using Project_Insert_Data.Services;
using System;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.IO;

namespace Project_Insert_Data
{
    class Program
    {
        /// <summary>
        /// Count of conversion workers currently running. The dispatcher increments it after
        /// starting a worker, and each worker decrements it in its finally block.
        /// </summary>
        private static int workingCounter = 0; 
        /// <summary>
        /// Maximum number of concurrent conversion workers and the size of the slot array th.
        /// </summary>
        private static int workingLimit = 5;
        /// <summary>
        /// Workers finished for the current device's batch. It is reset before each batch and
        /// incremented by every worker whether its conversion succeeded or not.
        /// </summary>
        private static int processedCounter = 0;
        /// <summary>
        /// Declared after workingLimit because static initializers run in textual order; placed
        /// earlier, it would see 0 and create an empty array.
        /// </summary>
        private static Thread[] th = new Thread[workingLimit];
        /// <summary>
        /// Latest list returned by getDevice. Only getDevice writes it, and a failed load leaves
        /// the previous list in place.
        /// </summary>
        private static List<tblcamera_opt> listDevice_temp = new List<tblcamera_opt>();
        /// <summary>
        /// The list each loop iterates. It is taken from listDevice_temp only when that list is
        /// non-empty.
        /// </summary>
        private static List<tblcamera_opt> listDevice = new List<tblcamera_opt>();
        static Thread process_Convert_File;
        static Thread process_Delete_File_;
        /// <summary>
        /// Replaced on every load and used only inside getDevice.
        /// </summary>
        static Services_obnoto user_sv;
        /// <summary>
        /// Rebuilt for each device in the retention pass as the set of yyyyMMdd folder names to
        /// keep.
        /// </summary>
        static List<string> listDate;
        static void Main(string[] args)
        {
            System.Console.WriteLine("Start App");
            // The initial load runs before the threads start. If it fails, the list stays empty
            // and each loop waits and retries until a later reload in the loop below succeeds.
            getDevice();

            // The object passed to Start is never read by either thread method.
            process_Convert_File = new Thread(new ParameterizedThreadStart(process_Convert_File_));
            process_Convert_File.Start(new object());

            process_Delete_File_ = new Thread(new ParameterizedThreadStart(process_Delete_File));
            process_Delete_File_.Start(new object());
            while (true)
            {
                try
                {                   
                    // After startup this is the only refresh of listDevice_temp, so the workers
                    // see device changes on this loop's three-minute cycle.
                    getDevice();
                    System.Console.WriteLine("Load device");
                    // Same rule as the worker threads: an empty list means no load has succeeded
                    // yet, so the purge waits and retries instead of deleting every device folder.
                    if (listDevice_temp.Count > 0)
                    {
                        listDevice = listDevice_temp;
                    }
                    else
                    {
                        Thread.Sleep(20000);
                        continue;
                    }

                    // Every subfolder of the application's base directory is treated as a device
                    // folder named by Imei.
                    string path = AppDomain.CurrentDomain.BaseDirectory;
                    DirectoryInfo directory = new DirectoryInfo(path);

                    DirectoryInfo[] directoryArray = directory.GetDirectories();
                    foreach (DirectoryInfo dri in directoryArray)
                    {                        
                        // Equals is an ordinal, case-sensitive comparison, so a folder whose name
                        // differs from an Imei only in case is deleted. A device with a null Imei
                        // throws, and the catch below waits three minutes.
                        tblcamera_opt checkImei = listDevice.Where(m => m.Imei.Equals(dri.Name)).FirstOrDefault();
                        if (checkImei == null)
                        {
                            // "Source" is the one folder kept even though no device matches it.
                            if (dri.Name == "Source")
                            {
                                continue;
                            }
                            // The recursive delete removes the whole device tree, including its
                            // Video and Image folders.
                            dri.Delete(true);
                            System.Console.WriteLine("Device not in system (delete): " + dri.Name);
                        }
                    }
                    Thread.Sleep(180000);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("Main: " + ex.Message);
                    Thread.Sleep(180000);
                }
            }
        }
        private static void getDevice()
        {
            // Any failure, including a missing "obnoto_t" connection string, is swallowed, and
            // listDevice_temp keeps its last value.
            try
            {
                string cnn_obnoto = ConfigurationManager.ConnectionStrings["obnoto_t"].ConnectionString;
                user_sv = new Services_obnoto(cnn_obnoto);

                listDevice_temp = user_sv.sp_get_all_tblcamera_opt();
                user_sv.closeConnect();
            }
            catch
            {
            }
        }
        // ------------------------------- Test code --------------------------------       
        private static void ProcessFileTest(object filename_)
        {
            try
            {
                // Converts one fixed .asf file to a fixed .mp4 path and reads its argument only
                // for the log line; errors are swallowed.
                Console.WriteLine(DateTime.Now.ToString() + " recieved: " + filename_?.ToString() + " thread count is: ");
                string outputFileName = "B:\\NetCamCenter\\video.1\\20210426_01\\ASF\\test.mp4";

                FFMpegConverter ffMpeg = new FFMpegConverter();
                ffMpeg.ConvertMedia(@"B:\NetCamCenter\video.1\20210426_01\ASF\1_04-26-2021-11_02_24_h264.asf", outputFileName, "mp4");
                Console.WriteLine("Convert successfull");
                System.Threading.Thread.Sleep(2000);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Same counter bookkeeping as ProcessFile, so the counters stay balanced if this
                // runs in a worker slot.
                Interlocked.Decrement(ref workingCounter);
                Interlocked.Increment(ref processedCounter);
            }
        }
        // -----------------------------End Test code ------------------------------

        static void process_Delete_File(object obj)
        {           
            DateTime date = DateTime.Now;
            DateTime lastPassDate = date.AddDays(-1);
            while (true)
            {
                try
                {
                    // `lastPassDate` starts one day behind `date`, so the first pass runs at
                    // once. After a pass `lastPassDate` equals `date`, and a pass runs again only
                    // once the hourly refresh of `date` reaches a new calendar day.
                    if (date.Date != lastPassDate.Date)
                    {
                        string path = "";
                        if (listDevice_temp.Count > 0)
                        {
                            listDevice = listDevice_temp;
                        }
                        else
                        {
                            Thread.Sleep(20000);
                            continue;
                        }

                        // Each device gets its own keep list because storage can differ per
                        // device.
                        for (int i = 0; i < listDevice.Count; i++)
                        {
                            listDate = new List<string>();
                            listDate.Add(DateTime.Now.ToString("yyyyMMdd"));
                            // Keeps storage days including today. For example, storage 3 gives an
                            // offset of -2, which adds the day before yesterday and yesterday to
                            // today's entry. A storage of 1 or less skips the loop and keeps only
                            // today.
                            int dayOffset = (listDevice[i].storage - 1) * -1;
                            while (dayOffset < 0)
                            {
                                listDate.Add(DateTime.Now.AddDays(dayOffset).ToString("yyyyMMdd"));
                                dayOffset++;
                            }
                            Console.WriteLine(i + "/" + listDevice.Count.ToString() + " Process delete imei: " + listDevice[i].Imei);
                            path = AppDomain.CurrentDomain.BaseDirectory;
                            path = path + "\\" + listDevice[i].Imei;
                            // Devices without a folder are skipped without error.
                            if (Directory.Exists(path))
                            {
                                string folder = path + "\\Video";
                                if (Directory.Exists(folder))
                                {
                                    DirectoryInfo directory_folder = new DirectoryInfo(folder);
                                    DirectoryInfo[] directoryArray_folder = directory_folder.GetDirectories();

                                    // Every Video subfolder whose name is not an exact yyyyMMdd
                                    // entry in listDate is deleted with its contents, including
                                    // folders with other names.
                                    foreach (DirectoryInfo dri in directoryArray_folder)
                                    {
                                        string checkFolder = listDate.Where(m => m.Equals(dri.Name)).FirstOrDefault();
                                        if (checkFolder == null)
                                        {
                                            dri.Delete(true);
                                            Console.WriteLine("Delete Complete folder Video: " + dri.Name);
                                        }
                                    }
                                }


                                string folder_img = path + "\\Image";
                                if (Directory.Exists(folder_img))
                                {
                                    DirectoryInfo directory_folder_img = new DirectoryInfo(folder_img);
                                    DirectoryInfo[] directoryArray_folder_img = directory_folder_img.GetDirectories();
                                    // The Image folder follows the same keep rule as Video.
                                    foreach (DirectoryInfo dri in directoryArray_folder_img)
                                    {
                                        string checkFolder = listDate.Where(m => m.Equals(dri.Name)).FirstOrDefault();
                                        if (checkFolder == null)
                                        {
                                            dri.Delete(true);
                                            Console.WriteLine("Delete Complete folder Image: " + dri.Name);
                                        }
                                    }
                                }
                            }
                        }
                        // Set only once the pass has finished, so a pass that throws is retried
                        // after the wait in the catch block.
                        lastPassDate = date;
                    }
                    else
                    {
                        Console.WriteLine("Waiting delete.....");
                        // The date is refreshed only after this hourly sleep, so a new day's pass
                        // starts within about an hour of the day changing.
                        Thread.Sleep(3600000);
                        date = DateTime.Now;
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("process_Delete_File: " + ex.Message);
                    // An exception in any device's folder ends the rest of the pass. Since
                    // lastPassDate is unchanged, the whole pass restarts from the first device
                    // after three minutes.
                    Thread.Sleep(180000);
                }
            }
        }
        static void process_Convert_File_(object obj)
        {          
            while (true)
            {
                string pathfile_ = "";
                try
                {
                    string pathFile = ConfigurationManager.AppSettings["pathFile"];
                    string path = AppDomain.CurrentDomain.BaseDirectory;
                    // Only today's folder is converted on each pass, so the day folder changes
                    // when the date does.
                    string date = DateTime.Now.ToString("yyyyMMdd");

                    Console.WriteLine("Get all device success.");

                    int j = 0;
                    // Same rule as the other loops: an empty list means no successful load yet, so
                    // the pass waits 20 seconds and retries.
                    if (listDevice_temp.Count > 0)
                    {
                        listDevice = listDevice_temp;
                    }
                    else
                    {
                        Console.WriteLine("Get device fail.");
                        Thread.Sleep(20000);
                        continue;
                    }
                    for (int i = 0; i < listDevice.Count; i++)
                    {
                        Console.WriteLine(i + "/" + listDevice.Count.ToString() + " Process convert imei: " + listDevice[i].Imei);
                        path = AppDomain.CurrentDomain.BaseDirectory;
                        path = path + "\\" + listDevice[i].Imei;

                        if (Directory.Exists(path))
                        {
                            path += "\\Video";
                            if (Directory.Exists(path))
                            {
                                path = path + "\\" + date;
                                if (Directory.Exists(path))
                                {
                                    DirectoryInfo dirInfo = new DirectoryInfo(path);
                                    // Only top-level .avi files are listed. The .mp4 outputs
                                    // written beside them are not picked up again.
                                    var listFile = dirInfo.GetFiles("*.avi").ToList();
                                    int countFile = listFile.Count;
                                    if (countFile < 1)
                                    {
                                        System.Console.WriteLine("No File for imei: " + listDevice[i].Imei);
                                    }
                                    else
                                    {                                       
                                        // Safe to reset here because the wait after the previous
                                        // batch let all of its workers finish first.
                                        processedCounter = 0;
                                        // Files are dispatched from the last index of the GetFiles
                                        // result down to the first.
                                        for (int q = countFile - 1; q >= 0; q--)
                                        {
                                            try
                                            {
                                                pathfile_ = listFile[q].FullName;
                                                
                                                // The fallback slot index if the scan below finds no
                                                // free slot.
                                                j = workingCounter;
                                                // Polls every 100 ms until a worker's finally block
                                                // frees a slot.
                                                while (workingCounter == workingLimit)
                                                {
                                                    Thread.Sleep(100);
                                                }

                                                if (workingCounter != workingLimit)
                                                {
                                                    // Takes the first slot that is empty or holds a
                                                    // thread that has stopped, so a finished thread's
                                                    // slot is reused.
                                                    for (int k = 0; k < workingLimit; k++)
                                                    {
                                                        if (th[k] != null)
                                                        {
                                                            if (th[k].ThreadState == ThreadState.Stopped)
                                                            {
                                                                j = k;
                                                                break;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            j = k;
                                                            break;
                                                        }
                                                    }
                                                }
                                                ParameterizedThreadStart ts = new ParameterizedThreadStart(ProcessFile);
                                                th[j] = new Thread(ts);
                                                // The FileInfo is passed as the thread argument, and
                                                // ProcessFile casts it back.
                                                th[j].Start(listFile[q]);
                                                // Incremented only after Start succeeds, matching
                                                // the single decrement in each worker's finally
                                                // block.
                                                Interlocked.Increment(ref workingCounter);
                                            }
                                            catch
                                            {
                                                Console.WriteLine("File err <=10kb");
                                            }                                           
                                        }

                                        // Blocks until every file of this device's batch has been
                                        // counted, so one device's batch finishes before the next
                                        // device starts.
                                        while (processedCounter < countFile)
                                        {
                                            Thread.Sleep(100);
                                        }
                                        Console.WriteLine("Work completed!");
                                    }
                                }
                            }
                        }
                    }
                    // A 20-second pause between full passes over all devices.
                    Thread.Sleep(20000);
                }
                catch (IndexOutOfRangeException ex)
                {
                    // Both handlers log and pause 20 seconds, and the next pass starts again from
                    // the first device.
                    Console.WriteLine("process_Convert_File_1: " + ex.Message);
                    Thread.Sleep(20000);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    Thread.Sleep(20000);
                }
            }           
        }
        static void ProcessFile(object filename_)
        {          
            // The dispatcher passes the FileInfo taken from GetFiles, so the cast matches that
            // argument.
            FileInfo fileInfo = (FileInfo)filename_;
            string filename = fileInfo.FullName;
            try
            {
                Console.WriteLine(DateTime.Now.ToString() + " recieved: " + filename + " thread count is: " + workingCounter.ToString());
                // A file removed since it was listed is skipped, but it is still counted as
                // processed by the finally block.
                if (File.Exists(fileInfo.FullName))
                {
                    // The output goes in the same folder with the extension changed to .mp4, in
                    // any case of ".avi". Output files no longer match "*.avi", so later passes do
                    // not queue them again.
                    string outputFileName = fileInfo.DirectoryName + "\\" + Path.ChangeExtension(fileInfo.Name, ".mp4");

                    FFMpegConverter ffMpeg = new FFMpegConverter();
                    ffMpeg.ConvertMedia(filename, outputFileName, "mp4");

                    // Deletion is reached only if ConvertMedia returns without throwing. A failed
                    // conversion leaves the .avi in place, so a later pass queues it again.
                    File.Delete(filename);
                    Console.WriteLine("Convert successfull file: " + fileInfo.Name + " ");
                }
                // This pause runs before the finally block, so the slot stays counted as busy for
                // two more seconds.
                Thread.Sleep(2000);
            }
            catch (Exception ex)
            {
                Console.WriteLine("ProcessFile " + fileInfo.Name + ": " + ex.Message);
            }
            finally
            {
                // Runs on success, failure and missing file alike, so each started worker frees
                // its slot and adds to processedCounter exactly once.
                Interlocked.Decrement(ref workingCounter);
                Interlocked.Increment(ref processedCounter);
            }
        }
    }
}

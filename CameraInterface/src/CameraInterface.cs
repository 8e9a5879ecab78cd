/*
 * Drives a camera unit over a serial port from a Windows form. A monitor worker polls WMI for a
 * "USB CDC serial port" device, opens it, and on each connect sends an unlock and overlay command
 * pair; a startup worker then polls "version info" before "framecapture print" lists the images
 * stored on the unit. SendCommand runs one command list at a time on the serialPortComs worker and
 * attaches a completion handler that removes itself when it fires, so handlers chain further
 * commands this way. Frames are fetched by running GrabSingleFrame.exe with an image address into
 * a temp file, read into returnedFrame as 640x480 RGB bytes, then drawn on dispPanel or saved as
 * BMP, JPG or raw bytes. The completed semaphore hands each finished save back to the waiting save
 * path, and stable with stableWait pace the startup polling; StartIO and FinishIO bracket each
 * long operation.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Diagnostics;
using System.Management;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Drawing.Imaging;
using System.Threading;

namespace CameraInterface
{
    public partial class CameraInterface : Form
    {
        /// <summary>
        /// Zero-based position into addresses of the image on screen; imageNum shows it one-based,
        /// so index 0 appears as "1".
        /// </summary>
        int currentPictureIndex = 0;
        /// <summary>
        /// Frame addresses parsed from the "framecapture print" listing, each being the hex value
        /// from the listing plus 48. It is null until the first listing is parsed and becomes an
        /// empty array when a listing has no images or fails to parse.
        /// </summary>
        uint[] addresses;
        /// <summary>
        /// Image numbers parsed from the same listing lines, parallel to addresses.
        /// </summary>
        uint[] indexes;
        /// <summary>
        /// Target path without extension for the next save; SaveCapturedData appends ".bmp", ".jpg"
        /// or ".raw". Both the UI thread and saveAllWorker set it before each grab.
        /// </summary>
        string fileNameToSave;
        /// <summary>
        /// Set by snapshot_Click so that the next parsed listing selects its last entry instead of
        /// its first; cleared once that listing has been used.
        /// </summary>
        bool lastFirst = false;
        /// <summary>
        /// Binary semaphore that starts at zero. SaveCapturedData releases it once per grab and the
        /// save paths wait on it before moving on; releasing it a second time with no wait in
        /// between would exceed its maximum of 1 and throw.
        /// </summary>
        Semaphore completed = new Semaphore(0, 1);
        /// <summary>
        /// Working directory captured at construction; UsbInit resolves GrabSingleFrame.exe
        /// relative to it.
        /// </summary>
        string startingDirName;
        /// <summary>
        /// Set by the monitor when the open port vanishes, so that later loops reopen that same
        /// port name rather than searching for any device; reset clears it.
        /// </summary>
        bool reconnect = false;

        /// <summary>
        /// Released by TecStable_Handler after each "version info" reply; startupHelper_DoWork
        /// blocks on it between polls.
        /// </summary>
        Semaphore stableWait;
        /// <summary>
        /// Ends the startup polling loop once true; cleared by reset and by DisconnectFromPort so
        /// that the next connect polls again.
        /// </summary>
        bool stable = false;

        /// <summary>
        /// Delegate used by WriteToDebug to re-invoke itself on the UI thread.
        /// </summary>
        private delegate void SetTextboxCallback(String text);

        /// <summary>
        /// Builds the form, records the working directory, starts the port monitor and prepares the
        /// grab paths. It then stores the full window size, including the debug console, in
        /// baseSize and shrinks the window so that the console starts hidden. Finally it loads the
        /// first file found in the working directory whose name without extension is "tag" into
        /// logoBox; any error during that search is ignored and leaves the logo empty.
        /// </summary>
        public CameraInterface()
        {
            InitializeComponent();
            // This must run before UsbInit, which builds grabExe from this directory.
            startingDirName = Directory.GetCurrentDirectory();
            PortMonitorInit();
            UsbInit();
            // enableDebug_Click either restores this full size or subtracts the console height
            // from it.
            baseSize = Size;
            Size s = baseSize;
            // With the designer's 196-pixel console, the window shrinks by 193 pixels.
            s.Height -= (debugConsole.Size.Height - 3);
            Size = s;
            stableWait = new Semaphore(0, 1);
            try
            {
                string[] files = Directory.GetFiles(".");
                for (int i = 0; i < files.Length; i++)
                {
                    if (Path.GetFileNameWithoutExtension(files[i]) == "tag")
                    {
                        logoBox.ImageLocation = files[i];
                        break;
                    }
                }
            }
            catch
            {
                //Ignore
            }
        }

        /// <summary>
        /// Disables the image controls and Reset while a transfer runs, then restarts the progress
        /// bar from 0 and steps it every 250 ms through msTimer_Tick.
        /// </summary>
        private void StartIO()
        {
            imageOptions.Enabled = false;
            resetToolStripMenuItem.Enabled = false;
            taskProgress.Value = 0;
            msTimer.Interval = 250;
            msTimer.Start();
        }

        /// <summary>
        /// Reverses StartIO. The value 100 fills the bar because the designer leaves the bar at its
        /// default maximum of 100.
        /// </summary>
        private void FinishIO()
        {
            msTimer.Stop();
            taskProgress.Value = 100;
            imageOptions.Enabled = true;
            resetToolStripMenuItem.Enabled = true;
        }

        /// <summary>
        /// Closes the port and clears reconnect. The monitor then sees a closed port with reconnect
        /// false and takes its search branch, reopening the first matching device and running the
        /// whole init sequence again.
        /// </summary>
        private void resetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            reconnect = false;
            try
            {
                serialPort.Close();
            } catch (Exception){}
            imageNum.Text = "0";
            maxImages.Text = "0";
            imageOptions.Enabled = false;
            stable = false;
        }

        /// <summary>
        /// Runs on the UI thread for each monitor report, whose state is either a port name or "Not
        /// Detected". On a port name it sends the unlock and overlay pair with a 15 s timeout, and
        /// Init_Handler then starts the startup worker. If the comms worker is already busy,
        /// SendCommand drops the pair and that chain does not begin.
        /// </summary>
        private void serialPortMonitor_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            string stepUpdate = (string)e.UserState;
            Text = "8537525 - Image Download v2.0 - " + stepUpdate;
            if (stepUpdate != "Not Detected")
            {
                SendCommand(new List<string>() { "password unlock PASSWORD_PLACEHOLDER", "video_usb auto_overlays" },
                     Init_Handler, 15000);
            }
            else
            {
                imageOptions.Enabled = false;
            }
        }

        /// <summary>
        /// One-shot handler: it unsubscribes first so that later command completions do not restart
        /// the startup worker.
        /// </summary>
        private void Init_Handler(object sender, RunWorkerCompletedEventArgs e)
        {
            serialPortComs.RunWorkerCompleted -= Init_Handler;
            startupHelper.RunWorkerAsync();
        }
        /// <summary>
        /// Same one-shot pattern as Init_Handler.
        /// </summary>
        private void VersionInfo_Handler(object sender, RunWorkerCompletedEventArgs e)
        {
            serialPortComs.RunWorkerCompleted -= VersionInfo_Handler;
            startupHelper.RunWorkerAsync();
        }
        /// <summary>
        /// Handles a "version info" reply from the startup loop. Splitting on CR leaves each later
        /// segment starting with its LF, which is why the second segment is compared with a leading
        /// "\n".
        /// </summary>
        private void TecStable_Handler(object sender, RunWorkerCompletedEventArgs e)
        {
            serialPortComs.RunWorkerCompleted -= TecStable_Handler;
            string str = (string)e.Result;
            string[] strs = str.Split('\r');
            if (strs.Length > 1 && strs[1] == "\nTX19Tec stability = 1")
            {
                stable = true;
            }
            else
            {
                stable = false;
            }
            stable = true;
            // Wakes startupHelper_DoWork, which waits on stableWait after each poll request.
            stableWait.Release();
        }

        /// <summary>
        /// Parses the "framecapture print" reply, which holds only the last command's text up to
        /// the '&gt;' prompt. Lines containing "Error" are dropped. The rest are treated as two
        /// leading lines, one entry per image, and two trailing lines, so four or fewer lines means
        /// no images. Each entry is split on single spaces: token 3 is a hex address and token 1 is
        /// the image number with its last character removed.
        /// </summary>
        private void FramecapturePrint_Handler(object sender, RunWorkerCompletedEventArgs e)
        {
            serialPortComs.RunWorkerCompleted -= FramecapturePrint_Handler;
            string str = (string)e.Result;

            string[] lines = str.Split('\r');
            List<string> actualLines = new List<string>();
            bool shouldExit = false;
            for (int i = 0; i < lines.Length; i++)
            {
                if (!lines[i].Contains("Error"))
                {
                    actualLines.Add(lines[i]);
                }
            }
            if (actualLines.Count <= 4)
            {
                shouldExit = true;
            }
            else
            {
                int size = actualLines.Count - 4;
                maxImages.Text = size.ToString();
                addresses = new uint[size];
                indexes = new uint[size];
                for (int i = 0; i < size; i++)
                {
                    string[] parsed = actualLines[2 + i].Split(' ');
                    try
                    {
                        // For example, a token "1A0" gives 0x1A0 = 416, and adding 48 gives 464.
                        addresses[i] = Convert.ToUInt32(parsed[3], 16) + 48;
                        int s = parsed[1].Length;
                        // Drops the token's final character, so a four-character token keeps only
                        // its first three characters.
                        indexes[i] = Convert.ToUInt32(parsed[1].Substring(0, s - 1));
                    }
                    catch (Exception)
                    {
                        // A malformed entry abandons the whole listing and falls through to the
                        // empty-state reset below.
                        MessageBox.Show("I/O Error, Press Reset");
                        shouldExit = true;
                        break;
                    }
                }
                if (!shouldExit)
                {
                    // After a snapshot, the last entry is selected; otherwise the first one is.
                    if (lastFirst)
                    {
                        currentPictureIndex = size - 1;
                        imageNum.Text = (currentPictureIndex + 1).ToString();
                    }
                    else
                    {
                        currentPictureIndex = 0;
                        imageNum.Text = (currentPictureIndex + 1).ToString();
                    }
                    imageOptions.Enabled = true;
                    // Restarts the progress bar for the frame fetch; DisplayCapturedData draws the
                    // frame and calls FinishIO.
                    StartIO();
                    GrabFrame(currentPictureIndex, new RunWorkerCompletedEventHandler(DisplayCapturedData));
                    lastFirst = false;
                }
            }
            if (shouldExit)
            {
                imageNum.Text = "0";
                maxImages.Text = "0";
                addresses = new uint[0];
                indexes = new uint[0];
                // Ends any transfer begun by a snapshot or delete. The controls are disabled again
                // afterwards because FinishIO re-enables them.
                if (msTimer.Enabled) FinishIO();
                imageOptions.Enabled = false;
            }
        }
        /// <summary>
        /// Capture and listing go out as one command list on a single worker run, so
        /// FramecapturePrint_Handler receives the listing reply.
        /// </summary>
        private void snapshot_Click(object sender, EventArgs e)
        {
            StartIO();
            
            lastFirst = true;
            SendCommand(new List<string>() { "framecapture capture", "framecapture print" }, FramecapturePrint_Handler, 15000);
            
        }
        /// <summary>
        /// Steps back one image and wraps around: with 3 images, index 0 becomes -1 and then 2,
        /// shown as "3".
        /// </summary>
        private void prev_Click(object sender, EventArgs e)
        {
            if (addresses.Length != 0)
            {
                currentPictureIndex--;
                if (currentPictureIndex < 0)
                {
                    currentPictureIndex = addresses.Length - 1;
                }
                imageNum.Text = (currentPictureIndex + 1).ToString();
                StartIO();
                GrabFrame(currentPictureIndex, DisplayCapturedData);
            }
        }
        /// <summary>
        /// Steps forward one image and wraps around: with 3 images, index 2 becomes 3 and then 0,
        /// shown as "1".
        /// </summary>
        private void next_Click(object sender, EventArgs e)
        {
            if (addresses.Length != 0)
            {
                currentPictureIndex++;
                if (currentPictureIndex >= addresses.Length)
                {
                    currentPictureIndex = 0;
                }
                imageNum.Text = (currentPictureIndex + 1).ToString();
                StartIO();
                GrabFrame(currentPictureIndex, DisplayCapturedData);
            }
        }
        /// <summary>
        /// Selects the image by the one-based number in imageNum with "framecapture display" and
        /// then sends "framecapture delete"; FramecaptureDelete_Handler relists the images
        /// afterwards.
        /// </summary>
        private void del_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Are you sure?", "Delete", MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                SendCommand(new List<string>() { "framecapture display " + imageNum.Text, "framecapture delete" }, FramecaptureDelete_Handler, 15000);
                StartIO();
            }
            else
            {
                WriteToDebug("Delete Cancelled\r\n");
            }
        }

        /// <summary>
        /// Shared by single and bulk delete. IsBusy is already false while RunWorkerCompleted
        /// handlers run, so the chained "framecapture print" is accepted.
        /// </summary>
        private void FramecaptureDelete_Handler(object sender, RunWorkerCompletedEventArgs e)
        {
            serialPortComs.RunWorkerCompleted -= FramecaptureDelete_Handler;
            MessageBox.Show("Delete Finished", "Delete Finished", MessageBoxButtons.OK);
            SendCommand(new List<string>() { "framecapture print" }, FramecapturePrint_Handler, 4000);
            FinishIO();
        }
        /// <summary>
        /// The timeout of -1 is SerialPort.InfiniteTimeout, so the read waits for the prompt
        /// however long the bulk delete takes.
        /// </summary>
        private void delAll_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Are you sure?", "Delete All", MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                StartIO();
                MessageBox.Show("Delete may take several minutes to complete. Do not power off unit", "Delete All Warning", MessageBoxButtons.OK);
                SendCommand(new List<string>() { "framecapture delall" }, FramecaptureDelete_Handler, -1);
            }
            else
            {
                WriteToDebug("Delete All Cancelled\r\n");
            }
        }
        /// <summary>
        /// Accepts the combo text case-insensitively as bmp, jpg or raw and resets anything else to
        /// BMP. The filter then becomes, for example, "jpg files |*.jpg".
        /// </summary>
        private void save_Click(object sender, EventArgs e)
        {
            if (toolStripComboBox1.Text.ToLower() != "bmp" && toolStripComboBox1.Text.ToLower() != "jpg" && toolStripComboBox1.Text.ToLower() != "raw")
            {
                toolStripComboBox1.Text = "BMP";
                MessageBox.Show("Unknown file format. Defaulting to BMP", "Unknown File Format", MessageBoxButtons.OK);
            }
            saveFileDialog.Filter = toolStripComboBox1.Text.ToLower() + " files |*." + toolStripComboBox1.Text.ToLower();
            saveFileDialog.ShowDialog();
        }

        /// <summary>
        /// Cuts four characters from the chosen name to remove a dot and a three-letter extension,
        /// so "shot.jpg" becomes "shot".
        /// </summary>
        private void saveFileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            StartIO();
            fileNameToSave = saveFileDialog.FileName.Substring(0, saveFileDialog.FileName.Length - 4);
            WriteToDebug("Grabbing " + fileNameToSave + "\r\n");
            GrabFrame(currentPictureIndex, SaveCapturedData);

            // SaveCapturedData runs as a completion handler on this UI thread, so the wait pumps
            // messages every 10 ms; a plain blocking wait would keep that handler from ever
            // running.
            while (!completed.WaitOne(10))
            {
                Application.DoEvents();
            }

            WriteToDebug("Finished Grab\r\n");
            FinishIO();
        }

        /// <summary>
        /// Hands the chosen folder to saveAllWorker, which saves every listed image in turn.
        /// </summary>
        private void saveAll_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                System.Threading.Thread.Sleep(15);
                WriteToDebug("Path = " + folderBrowserDialog.SelectedPath + "\r\n");
                StartIO();
                saveAllWorker.RunWorkerAsync(folderBrowserDialog.SelectedPath);
            }
        }

        /// <summary>
        /// Numbers new files after the highest existing IMAGEn file of the chosen format, then
        /// grabs and saves each address in order. Files are sorted by name length first so that
        /// IMAGE10 sorts after IMAGE9; with IMAGE2, IMAGE9 and IMAGE10 present, n becomes 11 and
        /// the first new file is IMAGE11. Any format other than BMP or JPG is searched as "raw",
        /// matching the raw branch in SaveCapturedData.
        /// </summary>
        private void saveAllWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string filePath = (string)e.Argument;
            WriteToDebug("Worker = " + filePath + "\r\n");
            int n = 0;
            string format = toolStripComboBox1.Text.ToUpper();
            string[] existingImages = Directory.GetFiles(filePath, "IMAGE*." + (format == "BMP" || format == "JPG" ? format.ToLower() : "raw"));
            if (existingImages.Length > 0)
            {
                existingImages = existingImages.OrderBy(str => str.Length).ThenBy(str => str).ToArray();
                string last = existingImages[existingImages.Length - 1];
                last = Path.GetFileNameWithoutExtension(last);
                // Substring(5) removes "IMAGE". A name whose remainder is not a number throws
                // here, and the exception reaches saveAllWorker_RunWorkerCompleted as e.Error.
                n = Convert.ToInt32(last.Substring(5)) + 1;
            }
            WriteToDebug("Index = " + n.ToString() + "\r\nLength = " + addresses.Length.ToString() + "\r\n"); 
            for (int i = 0; i < addresses.Length; i++)
            {
                fileNameToSave = Path.Combine(filePath, "IMAGE" + (n + i).ToString());
                WriteToDebug("Grabbing " + fileNameToSave + "\r\n");
                // This worker thread has no UI synchronization context, so the grab's completion
                // handler runs on a pool thread and the plain wait below does not block it.
                GrabFrame(i, SaveCapturedData);
                
                completed.WaitOne();

                WriteToDebug("Finished Grab\r\n");
                saveAllWorker.ReportProgress(i);
            }            
        }

        /// <summary>
        /// The reported value is the zero-based image index rather than a percentage, so it is
        /// shown one-based.
        /// </summary>
        private void saveAllWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            imageNum.Text = (e.ProgressPercentage + 1).ToString();
        }
        
        /// <summary>
        /// One-shot completion handler for a grab that saves the frame in the format selected in
        /// the combo. When the grab failed, nothing is written, but completed is still released so
        /// that the waiting save path does not hang.
        /// </summary>
        private void SaveCapturedData(object sender, RunWorkerCompletedEventArgs e)
        {
            rawDataCapture.RunWorkerCompleted -= SaveCapturedData;

            if (e.Error == null)
            {
                try
                {
                    Bitmap bmp = ConvertToBitmap(returnedFrame);
                    if (toolStripComboBox1.Text.ToUpper() == "BMP")
                    {
                        bmp.Save(fileNameToSave + ".bmp", ImageFormat.Bmp);
                    }
                    else if (toolStripComboBox1.Text.ToUpper() == "JPG")
                    {
                        bmp.Save(fileNameToSave + ".jpg", ImageFormat.Jpeg);

                    }
                    else
                    {
                        // The raw branch writes the 921,600 grabbed bytes unchanged.
                        FileStream fsDst = new FileStream(fileNameToSave + ".raw", FileMode.Create);
                        fsDst.Write(returnedFrame, 0, returnedFrame.Length);
                        fsDst.Close();
                    }
                    WriteToDebug("Bmp Saved = " + fileNameToSave + ".bmp\r\n");
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error saving\r\n" + ex.Message);
                }
            }
            completed.Release();
        }

        /// <summary>
        /// Ends the Save All transfer and logs any exception raised inside DoWork.
        /// </summary>
        private void saveAllWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            FinishIO();
            if (e.Error != null)
                WriteToDebug("Error in Worker\r\n" + e.Error.ToString() + "\r\n");

            WriteToDebug("Finished SaveAll\r\n");
        }

        /// <summary>
        /// Cycles the bar as an activity indicator. With the default step of 10, it takes 10 ticks
        /// to go from 0 to 100 and one more to reset, about 2.75 s per cycle at 250 ms.
        /// </summary>
        private void msTimer_Tick(object sender, EventArgs e)
        {
            if (taskProgress.Value == taskProgress.Maximum)
            {
                taskProgress.Value = 0;
            }
            else
            {
                taskProgress.PerformStep();
            }
        }

        /// <summary>
        /// Sends the unit back to live mode before the port closes. IsBusy clears only once the
        /// completion is processed on this UI thread, so the loop pumps messages. If the worker was
        /// already busy, the live command is dropped and the loop only waits for the running
        /// command.
        /// </summary>
        private void CameraInterface_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                SendCommand(new List<string>() { "framecapture live" }, null, 15000);
                while (serialPortComs.IsBusy)
                {
                    Application.DoEvents();
                }
            }
            catch (Exception){}

            DisconnectFromPort();
        }

        /// <summary>
        /// Polls the unit at most 7 times, once a second. Each report makes the UI thread send
        /// "version info", and the loop then waits on stableWait until that reply is handled; the
        /// break comes when count reaches 7. It pauses one more second before completion triggers
        /// the image listing.
        /// </summary>
        private void startupHelper_DoWork(object sender, DoWorkEventArgs e)
        {
            int count = 0;

            while (!stable)
            {
                System.Threading.Thread.Sleep(1000);
                startupHelper.ReportProgress(1);
                stableWait.WaitOne();
                count++;
                if (count > 6)
                {
                    break;
                }
            }
            System.Threading.Thread.Sleep(1000);
        }

        /// <summary>
        /// Lists the stored images once startup polling ends.
        /// </summary>
        private void startupHelper_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            SendCommand(new List<string>() { "framecapture print" }, FramecapturePrint_Handler, 4000);
        }

        /// <summary>
        /// Progress value 1 is the only poll request the startup loop reports.
        /// </summary>
        private void startupHelper_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 1)
            {
                SendCommand(new List<string>() { "version info"}, TecStable_Handler, 2000);
            }
        }

        /// <summary>
        /// Toggles the debug console. Showing it restores the full baseSize; hiding it subtracts
        /// the console height minus 2 from baseSize.
        /// </summary>
        private void enableDebug_Click(object sender, EventArgs e)
        {
            Size s = baseSize;
            if (debugConsole.Enabled == false)
            {
                debugConsole.Enabled = true;
                debugConsole.Visible = true;
            }
            else
            {
                debugConsole.Enabled = false;
                debugConsole.Visible = false;
                s.Height -= (debugConsole.Size.Height - 2);
            }
            Size = s;
        }

        /// <summary>
        /// Sends the typed text as a single command; the reply is visible only through
        /// WriteToDebug.
        /// </summary>
        private void sendCmd_Click(object sender, EventArgs e)
        {
            SendCommand(new List<string>() { cmdBox.Text }, null, 15000);
        }

        /// <summary>
        /// Called from both UI and worker threads. Off the UI thread it re-invokes itself
        /// synchronously through Invoke and ignores failures, such as those raised once the form is
        /// gone.
        /// </summary>
        private void WriteToDebug(string s)
        {
            if (cmdOutput.InvokeRequired){
                try
                {
                    SetTextboxCallback stc = new SetTextboxCallback(WriteToDebug);
                    this.Invoke(stc, new object[] { s });
                }
                catch { }
            }
            else{
                cmdOutput.AppendText(s);
            }
        }

        private void clearDebug_Click(object sender, EventArgs e)
        {
            cmdOutput.Clear();
        }

        //* *************************************************************************************************************** *//
        //* *************************************************************************************************************** *//
        //*                                                   Custom Code                                                   *//
        //* *************************************************************************************************************** *//
        //* *************************************************************************************************************** *//

        #region Camera_Controls
        Graphics bmpGraphics;
        /// <summary>
        /// Last grabbed frame: 640 × 480 pixels × 3 bytes = 921,600 bytes of RGB, replaced on each
        /// grab.
        /// </summary>
        byte[] returnedFrame;
        string grabExe;
        /// <summary>
        /// GetTempFileName creates an empty file at construction; each grab deletes it before the
        /// executable writes into it.
        /// </summary>
        string grabFile;
        ushort[,] frameArray;
        /// <summary>
        /// Last frame drawn, kept so that CameraInterface_Activated can redraw it.
        /// </summary>
        Bitmap bmpToDraw;
        Size baseSize;
        #region Camera_UI_Control_Code
        /// <summary>
        /// Allocates a zeroed frame and fixes the executable and temp-file paths used by every
        /// grab.
        /// </summary>
        private void UsbInit()
        {
            returnedFrame = new byte[640 * 480 * 3];
            grabExe = Path.Combine(startingDirName, "GrabSingleFrame.exe");
            grabFile = Path.GetTempFileName();
        }

        /// <summary>
        /// Attaches the completion handler and starts the grab. RunWorkerAsync throws if a grab is
        /// already running, and callers use StartIO to disable the controls that start grabs.
        /// </summary>
        private void GrabFrame(int index, RunWorkerCompletedEventHandler fx)
        {
            if (fx != null) rawDataCapture.RunWorkerCompleted += fx;
            rawDataCapture.RunWorkerAsync(index);
        }

        /// <summary>
        /// Sends a fixed series of parameter and FPGA commands. Each SendCommand call returns right
        /// after starting the worker, and a call made while the worker is still running is not
        /// sent.
        /// </summary>
        private void ViewGain()
        {
            SendCommand(new List<string>() {    "param set fine_offst_cal.focauto 0",
                                                "fpga write 68 700000",
                                                "fpga write 6c 0",
                                                "fpga write 6d 0",}, null, 15000);
            SendCommand(new List<string>() {    "fpga set 20 000 00000800" }, null, 250);
            System.Threading.Thread.Sleep(15);  //time for fpga to complete write
            SendCommand(new List<string>() {    "fpga set A6 0 00000001" }, null, 250);
            System.Threading.Thread.Sleep(15);  //time for fpga to complete write
            SendCommand(new List<string>() {    "fpga set A6 10 00000070" }, null, 250);
            System.Threading.Thread.Sleep(15);  //time for fpga to complete write
            SendCommand(new List<string>() {    "fpga set A6 0F000000 3FF00000" }, null, 250);
            System.Threading.Thread.Sleep(15);  //time for fpga to complete write
            SendCommand(new List<string>() {    "fpga set A6 14000 0003FF00" }, null, 250);
            System.Threading.Thread.Sleep(15);  //time for fpga to complete write
            SendCommand(new List<string>() {    "fpga set A6 0 00000002" }, null, 250);
            System.Threading.Thread.Sleep(15);  //time for fpga to complete write
            SendCommand(new List<string>() {    "fpga set A6 1 00000001" }, null, 250);
            System.Threading.Thread.Sleep(15);  //time for fpga to complete write
            SendCommand(new List<string>() {    "fpga set A7 0F000000 3FF00000" }, null, 250);
            System.Threading.Thread.Sleep(15);  //time for fpga to complete write
            SendCommand(new List<string>() {    "fpga set A7 14000 0003FF00" }, null, 250);
            System.Threading.Thread.Sleep(15);  //time for fpga to complete write
            SendCommand(new List<string>() {    "fpga set 29 9F 000000FF " }, null, 250);
            System.Threading.Thread.Sleep(15);  //time for fpga to complete write
            SendCommand(new List<string>() {    "fpga set 26 C0 000000FF" }, null, 250);
            System.Threading.Thread.Sleep(15);  //time for fpga to complete write
            SendCommand(new List<string>() {    "fpga set 23 28000000 FF000000" }, null, 250);
            System.Threading.Thread.Sleep(15);  //time for fpga to complete write
            SendCommand(new List<string>() {    "fpga set 31 1DF0000 07FF0000" }, null, 250);
            System.Threading.Thread.Sleep(15);  //time for fpga to complete write
            SendCommand(new List<string>() {    "fpga set 15 9C 000003FF" }, null, 250);
            System.Threading.Thread.Sleep(15);  //time for fpga to complete write
            SendCommand(new List<string>() {    "fpga set 20 800 00000800" }, null, 250);
            System.Threading.Thread.Sleep(15);  //time for fpga to complete write
            SendCommand(new List<string>() {    "fpga write 3B 1" }, null, 250);
            System.Threading.Thread.Sleep(15);  //time for fpga to complete write
            SendCommand(new List<string>() {    "fpga write 6c 0" }, null, 250);
            System.Threading.Thread.Sleep(15);  //time for fpga to complete write
            SendCommand(new List<string>() {    "fpga write 6d 0" }, null, 250);
            System.Threading.Thread.Sleep(15);  //time for fpga to complete write
            SendCommand(new List<string>() {    "fpga set 68 60000000 70000000" }, null, 250);
            System.Threading.Thread.Sleep(15);  //time for fpga to complete write
            WriteToDebug("Transfer Setup Complete\r\n");
        }
        #endregion
        /// <summary>
        /// Fetches one frame by running the grab executable with the image's address, the quoted
        /// temp path and 4. It waits up to 50 × 100 ms = 5 s and kills the process if it has not
        /// exited. A start failure is reported, but the read below is still attempted.
        /// </summary>
        private void rawDataCapture_DoWork(object sender, DoWorkEventArgs e)
        {
            int index = (int)e.Argument;

            try
            {
                // Deleting first means a file left by an earlier grab cannot be read back as this
                // frame.
                File.Delete(grabFile);
                Process grabFrame = new Process();
                grabFrame.StartInfo.FileName = grabExe;
                grabFrame.StartInfo.Arguments = addresses[index].ToString() + " \"" + grabFile + "\" 4";
                grabFrame.StartInfo.CreateNoWindow = true;
                grabFrame.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                grabFrame.Start();
                int i = 0;
                bool exited = false;
                while (i < 50 && exited == false)
                {
                    exited = grabFrame.WaitForExit(100);
                    i++;
                }
                if (!exited)
                {
                    grabFrame.Kill();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error starting grab\r\n" + ex.Message);
            }

            try
            {
                returnedFrame = File.ReadAllBytes(grabFile);
                // Anything other than a full 921,600-byte frame counts as a failure.
                if (returnedFrame.Length != 640 * 480 * 3)
                {
                    throw new IOException("Short frame: " + returnedFrame.Length + " bytes");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error grabbing data\r\n" + ex.Message);
                // Zero-fills the frame so that later conversion has a full buffer, then rethrows
                // so the completion handler sees e.Error.
                returnedFrame = new byte[640 * 480 * 3];
                throw;
            }
        }
        #endregion

        //* *************************************************************************************************************** *//
        //* *************************************************************************************************************** *//
        //*                                                 Serial Port Control                                             *//
        //* *************************************************************************************************************** *//
        //* *************************************************************************************************************** *//
        #region Serial_Port_Control
        private void SendCommand(List<string> commands, RunWorkerCompletedEventHandler fx, int to)
        {
            // Starts a command list only when the worker is idle and otherwise drops it silently.
            // The handler is attached only when the list is accepted, and the timeout in ms
            // applies to every read in that list.
            if (!serialPortComs.IsBusy)
            {
                if (fx != null) serialPortComs.RunWorkerCompleted += fx;
                serialPort.ReadTimeout = to;
                serialPortComs.RunWorkerAsync(commands);
            }
        }
        /// <summary>
        /// Sends each command followed by CR and reads the reply up to the '&gt;' prompt, which is
        /// not included in the result. Stale input is discarded before each send. A failed write or
        /// read is skipped and leaves input holding the previous reply. Only the last reply becomes
        /// the result, and it is empty when the port is closed.
        /// </summary>
        private void serialPortComs_DoWork(object sender, DoWorkEventArgs e)
        {
            List<string> cmdAry = e.Argument as List<string>;
            int cmdLength = cmdAry.Count;
            string input = "";
            if (serialPort.IsOpen)
            {
                for (int i = 0; i < cmdLength; i++)
                {
                    try
                    {
                        serialPort.DiscardInBuffer();
                        WriteToDebug("-------- " + cmdAry[i] + " --------\r");
                        serialPort.Write(cmdAry[i] + "\r");
                        input = serialPort.ReadTo(">");
                        WriteToDebug(input);
                    }
                    catch (Exception) { } 
                }
            }
            e.Result = input;
        }

        #region Image_converter
        /// <summary>
        /// Combines little-endian byte pairs and keeps the top 12 bits: bytes 0x34 and 0x12 give
        /// 0x1234, masked to 0x1230, shifted to 0x123. A buffer shorter than 2 bytes per pixel
        /// leaves the frame all zeros.
        /// </summary>
        private ushort[,] ConvertLaceTo16(byte[] buffer, int xDim, int yDim)
        {
            ushort[,] frame = new ushort[yDim, xDim];
            int count = 0;
            if ((xDim * yDim * 2) <= buffer.Length)
            {
                for (int y = 0; y < yDim; y++)
                {
                    for (int x = 0; x < xDim; x++)
                    {
                        frame[y, x] = (ushort)((((buffer[count + 1] << 8) | buffer[count + 0]) & 0xFFF0) >> 4);
                        count = count + 2;
                    }
                }
            }
            return frame;
        }

        /// <summary>
        /// Combines little-endian byte pairs into full 16-bit values, so 0x34 and 0x12 give 0x1234;
        /// a short buffer leaves the frame all zeros.
        /// </summary>
        private ushort[,] ConvertToUInt16Array(byte[] buffer, int xDim, int yDim)
        {
            ushort[,] frame = new ushort[yDim, xDim];
            int count = 0;
            if ((xDim * yDim * 2) <= buffer.Length)
            {
                for (int y = 0; y < yDim; y++)
                {
                    for (int x = 0; x < xDim; x++)
                    {
                        frame[y, x] = (ushort)((buffer[count + 1] << 8) | buffer[count + 0]);
                        count = count + 2;
                    }
                }
            }
            return frame;
        }

        /// <summary>
        /// Scans every pixel for the minimum and maximum. They start at 65535 and 0, so the first
        /// pixel sets both.
        /// </summary>
        void AutoHist(ushort[,] frame, out ushort min, out ushort max)
        {
            ulong avg = 0;

            min = 65535;
            max = 0;
            for (int y = 0; y < frame.GetLength(0); y++)
            {
                for (int x = 0; x < frame.GetLength(1); x++)
                {
                    min = Math.Min(frame[y, x], min);
                    max = Math.Max(frame[y, x], max);
                    avg += frame[y, x];
                }
            }

            avg /= (ulong)frame.Length;
            avg = (ulong)(((max - min) / 2) + min);
        }

        /// <summary>
        /// Stretches the range from min to max linearly onto grey levels 0 to 255. Since 65535 /
        /// 255 = 257, a pixel becomes (value - min) × 257 / (max - min), clipped to 255. For
        /// example, with min 100 and max 612, a value of 356 gives 256 × 257 / 512 = 128.5, which
        /// truncates to 128.
        /// </summary>
        unsafe Bitmap ConvertU16ToBitmap(ushort[,] frame, ushort min, ushort max)
        {
            int w = frame.GetLength(1);
            int h = frame.GetLength(0);
            Bitmap bmp = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            System.Drawing.Imaging.BitmapData bmpdata =
                bmp.LockBits(new Rectangle(0, 0, w, h),
                System.Drawing.Imaging.ImageLockMode.ReadOnly, bmp.PixelFormat);

            // for each pixel...
            for (int y = 0; y < bmpdata.Height; y++)
            {
                byte* row = (byte*)bmpdata.Scan0 + (y * bmpdata.Stride);

                for (int x = 0; x < bmpdata.Width; x++)
                {
                    ushort cVal = frame[y,x];
                    
                    float temp;
                    if (cVal < min) cVal = min;
                    if (cVal > max) cVal = max;
                    
                    cVal -= min;

                    temp = cVal * (65535f / (max - min)) / 255f;

                    if (temp < 0)
                        temp = 0;
                    else if (temp > 255)
                        temp = 255;
                    
                    temp = Math.Max(0, temp);
                    temp = Math.Min(255, temp);

                    int idx = 3 * x;
                    byte val = (byte)temp;
                    row[idx + 0] = val;
                    row[idx + 1] = val;
                    row[idx + 2] = val;
                    
                }
            }
            bmp.UnlockBits(bmpdata);
            return bmp;
        }

        /// <summary>
        /// Writes the low 8 bits of each value as grey, so 0x123 becomes 0x23.
        /// </summary>
        unsafe Bitmap ConvertLace16ToBitmap(ushort[,] frame)
        {
            int w = frame.GetLength(1);
            int h = frame.GetLength(0);
            Bitmap bmp = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            System.Drawing.Imaging.BitmapData bmpdata =
                bmp.LockBits(new Rectangle(0, 0, w, h),
                System.Drawing.Imaging.ImageLockMode.ReadOnly, bmp.PixelFormat);

            // for each pixel...
            for (int y = 0; y < bmpdata.Height; y++)
            {
                byte* row = (byte*)bmpdata.Scan0 + (y * bmpdata.Stride);

                for (int x = 0; x < bmpdata.Width; x++)
                {
                    ushort cVal = frame[y, x];

                    int idx = 3 * x;
                    byte val = (byte)cVal;
                    row[idx + 0] = val;
                    row[idx + 1] = val;
                    row[idx + 2] = val;

                }
            }
            bmp.UnlockBits(bmpdata);
            return bmp;
        }

        /// <summary>
        /// Copies the RGB frame into a 24-bit bitmap. Source rows are 1920 bytes (640 × 3) with red
        /// first, and the bitmap stores blue, green, red, so the bytes are swapped. The frame must
        /// hold at least 921,600 bytes, which rawDataCapture_DoWork ensures by replacing short
        /// reads.
        /// </summary>
        unsafe Bitmap ConvertToBitmap(byte[] frame)
        {
            int w = 640;
            int h = 480;
            Bitmap bmp = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            System.Drawing.Imaging.BitmapData bmpdata =
                bmp.LockBits(new Rectangle(0, 0, w, h),
                System.Drawing.Imaging.ImageLockMode.WriteOnly, bmp.PixelFormat);

            // for each pixel...
            for (int y = 0; y < bmpdata.Height; y++)
            {
                byte* row = (byte*)bmpdata.Scan0 + (y * bmpdata.Stride);

                for (int x = 0; x < bmpdata.Width; x++)
                {
                    byte red = frame[3 * x + 1920 * y];
                    byte green = frame[3 * x + 1 + 1920 * y];
                    byte blue = frame[3 * x + 2 + 1920 * y];

                    int idx = 3 * x;
                    row[idx + 0] = blue;
                    row[idx + 1] = green;
                    row[idx + 2] = red;
                }
            }
            bmp.UnlockBits(bmpdata);
            return bmp;
        }
        #endregion

        //* *************************************************************************************************************** *//
        //* *************************************************************************************************************** *//
        //*                                                     COM Port                                                    *//
        //* *************************************************************************************************************** *//
        //* *************************************************************************************************************** *//
        #region COM_Port
        private void PortMonitorInit()
        {

            // Starts the monitor loop, which keeps polling until its cancellation is requested.
            serialPortMonitor.RunWorkerAsync();
        }

        /// <summary>
        /// Open failures are reported and swallowed, but the monitor still reports the port name
        /// afterwards.
        /// </summary>
        private void ConnectToPort()
        {
            try
            {
                serialPort.Open();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error opening COM\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Clearing stable makes the next connect run the startup polling again.
        /// </summary>
        private void DisconnectFromPort()
        {
            try
            {
                serialPort.Close();
            }
            catch (Exception) { }
            stable = false;
        }

        /// <summary>
        /// Runs three states every 100 ms. With the port open, it checks that the device is still
        /// listed, and if not it closes the port, reports "Not Detected" and sets reconnect. With
        /// the port closed and reconnect set, it waits for that same name to reappear and reopens
        /// it. Otherwise it opens the first matching device, if one is found. Each report reaches
        /// serialPortMonitor_ProgressChanged on the UI thread.
        /// </summary>
        private void serialPortMonitor_DoWork(object sender, DoWorkEventArgs e)
        {
            string stepUpdate = null;
            while (true)
            {
                if (serialPortMonitor.CancellationPending) return;
                bool portOpened = serialPort.IsOpen;
                if (portOpened)
                {
                    if (!SearchForPort(serialPort.PortName))
                    {
                        DisconnectFromPort();
                        stepUpdate = "Not Detected";
                        serialPortMonitor.ReportProgress(0, stepUpdate);
                        reconnect = true;
                    }
                }
                else if (!portOpened && reconnect)
                {
                    if (SearchForPort(serialPort.PortName))
                    {
                        ConnectToPort();
                        stepUpdate = serialPort.PortName;
                        serialPortMonitor.ReportProgress(0, stepUpdate);
                        reconnect = false;
                    }
                }
                else
                {
                    string deviceLocation = GetPortName();
                    if (deviceLocation != null)
                    {
                        serialPort.PortName = deviceLocation;
                        ConnectToPort();
                        stepUpdate = serialPort.PortName;
                        serialPortMonitor.ReportProgress(0, stepUpdate);
                    }
                    reconnect = false;
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Returns the name in parentheses from the first WMI serial port whose name starts with
        /// "USB CDC serial port", so "USB CDC serial port (COM5)" gives "COM5"; it returns null
        /// when none matches.
        /// </summary>
        private string GetPortName()
        {
            string name = null;
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_SerialPort");
            foreach (ManagementObject queryObj in searcher.Get())
            {
                string val = (string)queryObj["name"];
                if (val.StartsWith("USB CDC serial port"))
                {
                    int first = val.IndexOf('(') + 1;
                    int last = val.IndexOf(')');
                    name = val.Substring(first, last - first);
                    break;
                }
            }
            return name;
        }

        /// <summary>
        /// Parses names the same way as GetPortName and returns true only for an exact match with
        /// the given port name.
        /// </summary>
        private bool SearchForPort(string portName)
        {
            bool exists = false;
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_SerialPort");
            foreach (ManagementObject queryObj in searcher.Get())
            {
                string val = (string)queryObj["name"];
                if (val.StartsWith("USB CDC serial port"))
                {
                    int first = val.IndexOf('(') + 1;
                    int last = val.IndexOf(')');
                    string tag = val.Substring(first, last - first);
                    if (tag == portName)
                    {
                        exists = true;
                        break;
                    }
                }
            }
            return exists;
        }
        #endregion
        #endregion

        /// <summary>
        /// Drawing through CreateGraphics does not persist, so the last frame is redrawn whenever
        /// the window is activated while images are available.
        /// </summary>
        private void CameraInterface_Activated(object sender, EventArgs e)
        {
            if (imageOptions.Enabled)
            {
                bmpGraphics = dispPanel.CreateGraphics();
                bmpGraphics.DrawImage(bmpToDraw, 0, 0);
            }
        }

        /// <summary>
        /// One-shot completion handler for a grab that draws the frame at the panel's origin and
        /// ends the transfer. It does not check e.Error, so a failed grab draws the zero-filled
        /// frame.
        /// </summary>
        private void DisplayCapturedData(object sender, RunWorkerCompletedEventArgs e)
        {
            rawDataCapture.RunWorkerCompleted -= DisplayCapturedData;
            bmpToDraw = ConvertToBitmap(returnedFrame);
            bmpGraphics = dispPanel.CreateGraphics();
            bmpGraphics.DrawImage(bmpToDraw, 0, 0);
            FinishIO();
        }

        private void brightness_Scroll(object sender, EventArgs e)
        {
        }

        private void contrast_Scroll(object sender, EventArgs e)
        {
        }
    }
}

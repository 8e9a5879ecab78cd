using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace CameraTests
{
    // Each test starts the camera unit stand-in holding pictures made here, then the real form, as a user starts them.
    public class CameraInterfaceTests : IDisposable
    {
        /// <summary>
        /// Four folders up from the test binaries' folder, where camera-unit.sh is found.
        /// </summary>
        static readonly string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own random folder for its
        /// pictures and the unit's memory file.
        /// </summary>
        readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        /// <summary>
        /// Seeds 1, 2 and 3 give three different but repeatable pictures, so a shown frame can be
        /// traced to its source.
        /// </summary>
        readonly byte[] live = Picture(1), first = Picture(2), second = Picture(3);
        // Mono's WinForms hands the workers' events to the first thread that made a control: one thread for all forms.
        static readonly Control ui = StartUiThread();
        Process unit;
        CameraInterface.CameraInterface form;

        static byte[] Picture(int seed)
        {
            byte[] picture = new byte[640 * 480 * 3];
            new Random(seed).NextBytes(picture);
            return picture;
        }

        static Control StartUiThread()
        {
            Control control = null;
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                control = new Control();
                // Making the handle now lets other threads Invoke on this control at once; ready
                // is set only after it, so the returned control is usable.
                control.CreateControl();
                ready.Set();
                // A message loop with no main form that runs until the process ends; IsBackground
                // keeps it from holding the process open.
                Application.Run();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            return control;
        }

        void StartUnit(params byte[][] stored)
        {
            // The form's bulk stub reads this variable in this process and the script inherits it,
            // so both share one memory file.
            Environment.SetEnvironmentVariable("CAMERA_UNIT_MEMORY", Path.Combine(folder, "unit.mem"));
            string[] files = new[] { live }.Concat(stored).Select((picture, i) =>
            {
                string file = Path.Combine(folder, i + ".raw");
                File.WriteAllBytes(file, picture);
                return file;
            }).ToArray();
            unit = Process.Start(new ProcessStartInfo(Path.Combine(stubs, "camera-unit.sh"), string.Join(" ", files)) { UseShellExecute = false });
            // The unit can be used once its pty link appears; Wait fails the test after 30 s.
            Wait(() => File.Exists("/dev/ttyACM0"));
        }

        void StopUnit()
        {
            Signal("TERM");
            // Waiting until the link is gone keeps a later StartUnit from seeing the old one and
            // returning early.
            Wait(() => !File.Exists("/dev/ttyACM0"));
        }

        void Signal(string signal)
        {
            Process.Start("kill", "-" + signal + " " + unit.Id).WaitForExit();
        }

        // The unit's USB bulk link is there while its memory file is.
        void CutUsbLink()
        {
            // Renaming keeps the bytes but makes the bulk stub list no unit and fail its reads,
            // while the serial port stays up.
            File.Move(Path.Combine(folder, "unit.mem"), Path.Combine(folder, "unit.gone"));
        }

        void Start(params byte[][] stored)
        {
            StartUnit(stored);
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // Made on the shared UI thread so the form's events and Invoke calls run there; Show
            // returns at once, so Invoke comes back.
            ui.Invoke((Action)(() =>
            {
                form = new CameraInterface.CameraInterface();
                form.Show();
            }));
        }

        public void Dispose()
        {
            if (form != null)
            {
                // CancelAsync only asks the monitor worker to stop; the sleep gives it time to see
                // that before the form closes.
                OnForm(() => ((BackgroundWorker)Field("serialPortMonitor")).CancelAsync());
                Thread.Sleep(500);
                OnForm(() => form.Close());
            }
            if (unit != null)
            {
                StopUnit();
            }
        }

        static void Wait(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "timed out");
                Thread.Sleep(100);
            }
        }

        T OnForm<T>(Func<T> read)
        {
            // Invoke runs read on the form's UI thread and blocks until it returns, since the
            // controls belong to that thread.
            return (T)form.Invoke(read);
        }

        void OnForm(Action act)
        {
            form.Invoke(act);
        }

        object Field(string name)
        {
            // GetField gives null for an unknown name, so a misspelt field fails here with an
            // exception.
            return typeof(CameraInterface.CameraInterface).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        bool Idle
        {
            get { return OnForm(() => ((GroupBox)Field("imageOptions")).Enabled); }
        }

        string Counts
        {
            get { return OnForm(() => ((Label)Field("imageNum")).Text + " / " + ((Label)Field("maxImages")).Text); }
        }

        // Clicks as the user does, and waits until the form is idle or shows a dialog, which Press answers.
        void Click(string button)
        {
            // BeginInvoke, because a click that opens a modal dialog would keep Invoke from
            // returning until the dialog closed.
            form.BeginInvoke((Action)(() => ((Button)Field(button)).PerformClick()));
            Wait(() => OnForm(() => Idle || Application.OpenForms.Count > 1));
        }

        Form Dialog(string caption)
        {
            Form dialog = null;
            Wait(() => (dialog = OnForm(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Text == caption))) != null);
            return dialog;
        }

        void Press(string caption, string button)
        {
            Form dialog = Dialog(caption);
            // Clicked through BeginInvoke so that a further dialog it opens does not block the
            // test thread; Single fails unless exactly one button has that text.
            form.BeginInvoke((Action)(() => dialog.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick()));
        }

        void WaitForImages(int count)
        {
            Wait(() => OnForm(() => Idle && Counts == "1 / " + count));
        }

        static void AssertPixels(byte[] picture, Bitmap bitmap)
        {
            Assert.Equal(new Size(640, 480), bitmap.Size);
            // Checks every 37th row and 41st column: 13 rows by 16 columns, 208 pixels.
            for (int y = 0; y < 480; y += 37)
            {
                for (int x = 0; x < 640; x += 41)
                {
                    // Row-major RGB offset: at x = 41, y = 37 it is 3 * (23680 + 41) = 71163.
                    int i = 3 * (640 * y + x);
                    // FromArgb with three values is opaque, so equal ToArgb means equal red, green
                    // and blue and an opaque pixel.
                    Assert.Equal(Color.FromArgb(picture[i], picture[i + 1], picture[i + 2]).ToArgb(), bitmap.GetPixel(x, y).ToArgb());
                }
            }
        }

        void AssertShows(byte[] picture)
        {
            Assert.Equal(picture, (byte[])Field("returnedFrame"));
            // Cloned on the UI thread, so the pixels are checked on a copy and not on the bitmap
            // the form keeps.
            AssertPixels(picture, OnForm(() => (Bitmap)((Bitmap)Field("bmpToDraw")).Clone()));
        }

        string DebugText
        {
            get { return OnForm(() => ((RichTextBox)Field("cmdOutput")).Text); }
        }

        // Saves the shown image in the format typed into the menu's box, answering the dialogs as a user does.
        string Save(string format, string name, bool fails = false)
        {
            string file = Path.Combine(folder, name);
            // Put in the box's text as a user types it: set as Text, the box would take the list's item of any letter case.
            OnForm(() => ((ToolStripComboBox)Field("toolStripComboBox1")).SelectAll());
            OnForm(() => ((ToolStripComboBox)Field("toolStripComboBox1")).SelectedText = format);
            Click("save");
            // The tests expect PNG to bring an Unknown File Format message before the save dialog.
            if (format == "PNG")
            {
                Press("Unknown File Format", "OK");
            }
            Form dialog = Dialog("Save As");
            // The file name box is the plain ComboBox whose text does not end with " files ",
            // which sets it apart from the filter box.
            OnForm(() => dialog.Controls.OfType<ComboBox>().Single(box => box.GetType() == typeof(ComboBox) && !box.Text.EndsWith(" files ")).Text = file);
            Press("Save As", "Save");
            if (fails)
            {
                Press("", "OK");
            }
            Wait(() => Idle);
            return file;
        }

        [Fact]
        public void ConnectsListsTheImagesAndShowsTheFirst()
        {
            Start(first, second);
            WaitForImages(2);
            Assert.EndsWith(" - /dev/ttyACM0", OnForm(() => form.Text));
            AssertShows(first);
        }

        [Fact]
        public void AUnitThatAnswersVersionInfoLateStillListsItsImages()
        {
            Start(first, second);
            Wait(() => DebugText.Contains("Overlays auto"));
            // Freezing the unit once the overlay reply is logged leaves version info unanswered
            // until serialPortComs is done; CONT then lets the late replies through.
            Signal("STOP");
            Wait(() => DebugText.Contains("-------- version info") && !OnForm(() => ((BackgroundWorker)Field("serialPortComs")).IsBusy));
            Signal("CONT");
            WaitForImages(2);
            AssertShows(first);
        }

        [Fact]
        public void AUnitThatGoesIsNotDetectedAndReconnectsWhenBack()
        {
            Start(first, second);
            WaitForImages(2);
            StopUnit();
            Wait(() => OnForm(() => form.Text.EndsWith(" - Not Detected") && !Idle));
            // The restarted unit gets a new memory file that holds only second, so one image
            // showing second proves the form reread the unit.
            StartUnit(second);
            WaitForImages(1);
            AssertShows(second);
        }

        [Fact]
        public void NextAndPrevWrapAtBothEnds()
        {
            Start(first, second);
            WaitForImages(2);
            Click("next");
            Assert.Equal("2 / 2", Counts);
            AssertShows(second);
            // Next past the last image wraps to the first, and prev before the first wraps to the
            // last.
            Click("next");
            Assert.Equal("1 / 2", Counts);
            AssertShows(first);
            Click("prev");
            Assert.Equal("2 / 2", Counts);
            AssertShows(second);
            CutUsbLink();
            // With the bulk link cut, moving fails with an untitled message and the form holds a
            // zeroed frame.
            Click("next");
            Press("", "OK");
            Wait(() => Idle);
            AssertShows(new byte[640 * 480 * 3]);
        }

        [Fact]
        public void ResetRereadsTheUnit()
        {
            Start(first, second);
            WaitForImages(2);
            Click("next");
            // Clicked through Invoke, so the counts read next show that reset cleared them before
            // the unit is reread.
            OnForm(() => ((ToolStripMenuItem)Field("resetToolStripMenuItem")).PerformClick());
            Assert.Equal("0 / 0", Counts);
            WaitForImages(2);
            AssertShows(first);
        }

        [Fact]
        public void AUnitWithNoImagesLeavesTheOptionsOff()
        {
            Start();
            Wait(() => Counts == "0 / 0");
            Assert.False(Idle);
        }

        [Fact]
        public void DeleteRemovesTheShownImageAndCancelKeepsIt()
        {
            Start(first, second);
            WaitForImages(2);
            Click("del");
            Press("Delete", "Cancel");
            Wait(() => DebugText.EndsWith("Delete Cancelled\r\n"));
            Click("next");
            Click("del");
            Press("Delete", "OK");
            Press("Delete Finished", "OK");
            WaitForImages(1);
            AssertShows(first);
        }

        [Fact]
        public void DeleteAllEmptiesTheUnit()
        {
            Start(first, second);
            WaitForImages(2);
            Click("delAll");
            Press("Delete All", "OK");
            Press("Delete All Warning", "OK");
            Press("Delete Finished", "OK");
            Wait(() => Counts == "0 / 0");
            Assert.False(Idle);
        }

        [Fact]
        public void SaveWritesTheShownImageAsBmpJpgOrRaw()
        {
            Start(first, second);
            WaitForImages(2);

            string bmp = Save("BMP", "shown.bmp");
            Assert.Equal("BM", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(bmp), 0, 2));
            AssertPixels(first, new Bitmap(bmp));
            Assert.Equal(first, File.ReadAllBytes(Save("RAW", "shown.raw")));
            using (Image jpg = Image.FromFile(Save("JPG", "shown.jpg")))
            {
                Assert.Equal(ImageFormat.Jpeg, jpg.RawFormat);
                Assert.Equal(new Size(640, 480), jpg.Size);
            }
            // PNG draws a warning, but the file still holds the exact pixels.
            AssertPixels(first, new Bitmap(Save("PNG", "unknown.bmp")));
            // Lower-case jpg gives JPEG too, so the format is matched in any letter case.
            using (Image jpg = Image.FromFile(Save("jpg", "lower.jpg")))
            {
                Assert.Equal(ImageFormat.Jpeg, jpg.RawFormat);
            }
            Save("RAW", "/proc/unwritable.raw", true);
            CutUsbLink();
            // With the bulk link cut, the save fails and writes no file.
            Assert.False(File.Exists(Save("RAW", "failed.raw", true)));
        }

        [Fact]
        public void SaveAllNumbersOnFromTheImagesInTheFolder()
        {
            Start(first, second);
            WaitForImages(2);
            // With IMAGE3 there, numbering goes on after it: the two images become IMAGE4 and
            // IMAGE5.
            File.WriteAllBytes(Path.Combine(folder, "IMAGE3.bmp"), new byte[0]);
            OnForm(() => ((FolderBrowserDialog)Field("folderBrowserDialog")).SelectedPath = folder);
            Click("saveAll");
            Press("Browse For Folder", "OK");
            Wait(() => Idle && File.Exists(Path.Combine(folder, "IMAGE5.bmp")));
            AssertPixels(first, new Bitmap(Path.Combine(folder, "IMAGE4.bmp")));
            AssertPixels(second, new Bitmap(Path.Combine(folder, "IMAGE5.bmp")));
            OnForm(() => ((ToolStripComboBox)Field("toolStripComboBox1")).Text = "RAW");
            // IMAGE8.raw is now the highest number, so the RAW images become IMAGE9 and IMAGE10.
            File.WriteAllBytes(Path.Combine(folder, "IMAGE8.raw"), new byte[0]);
            Click("saveAll");
            Press("Browse For Folder", "OK");
            Wait(() => Idle && File.Exists(Path.Combine(folder, "IMAGE10.raw")));
            Assert.Equal(first, File.ReadAllBytes(Path.Combine(folder, "IMAGE9.raw")));
            Assert.Equal(second, File.ReadAllBytes(Path.Combine(folder, "IMAGE10.raw")));
        }

        [Fact]
        public void SnapshotCapturesTheLivePictureAndShowsIt()
        {
            Start(first);
            WaitForImages(1);
            OnForm(() => ((ToolStripMenuItem)Field("snapshot")).PerformClick());
            // The capture of the live picture is added as a new last image and shown.
            Wait(() => OnForm(() => Idle && Counts == "2 / 2"));
            AssertShows(live);
        }
    }
}

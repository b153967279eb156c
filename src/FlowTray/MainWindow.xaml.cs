/*
 * Runs the tray window of the Flow process. The constructor calls Initialize first, which may end
 * the process before any UI exists: during an uninstall, or when another instance already runs in
 * the same session. It then builds the UI, sets up the tray icon and watches two values under
 * GlobalDefinitions.AppSyncKey. Those registry values link this process to an external program:
 * buttons write UtilStatus, and OnRegistryKeyChanged reads ModeStatus and UtilStatus changes back.
 * ResetEndpointList fills the list view from AudioEndpointRepository, then wires each row's
 * slider, mute button and peak image to its endpoint in a deferred dispatcher pass.
 */
namespace FlowTray
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using System.Threading;
    using System.Windows.Media.Animation;
    using FlowTray.Commands;
    using Flow.Core;
    using Flow.Core.Client;
    using Flow.Core.Mediator;
    using Flow.Core.Utilities;
    using Flow.Core.Localization;
    using Flow.Core.WinSDKHelpers;
    using System.Reflection;
    using System.IO;
    using System.Security.Principal;
    using System.ServiceProcess;
    using Microsoft.Win32;
    using FlowTraySkin;
    using H.NotifyIcon;
    using System.Windows.Input;
    using System.Runtime.CompilerServices;
    using Flow.Core.Localization.LocalizableStrings;
    using System.Timers;
    using System.Linq;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>

        /// The object to track registry changes.
        /// </summary>

        private RegistryMonitor<Int32> mRegMonitorMode;

        /// <summary>
        /// Watches UtilStatus. Both monitors share OnRegistryKeyChanged, which tells them apart by
        /// RegistryValueName.
        /// </summary>
        private RegistryMonitor<Int32> mRegMonitorUtil;
        public DatabaseAccess mDatabase = new DatabaseAccess();
        /// <summary>
        /// Set only by the constructor, after Initialize has succeeded.
        /// </summary>
        private static MainWindow _instance = null;
        /// <summary>
        /// Created in the signaled state, so the first wait on it returns at once and resets it.
        /// </summary>
        public static AutoResetEvent mBusy = new AutoResetEvent(true);
        public AudioEndpointRepository mEndpoints = new AudioEndpointRepository();
        /// <summary>
        /// Rebuilt by each ResetEndpointList pass, in the order of mCurrentEndpointList. It pairs
        /// each row's controls with its endpoint.
        /// </summary>
        public List<EndpointSlider> mEndpointVol = new List<EndpointSlider>();
        private CommandBase mCommands = new CommandBase();
        public TaskbarIcon mTaskBar;
        public SkinClass mSkin;
        /// <summary>
        /// Holds an EMode as int. Connected shows the repository's active endpoints and All shows
        /// its unplugged list. btnEpConnected_Click toggles it.
        /// </summary>
        public int mCurrentMode = (int)EMode.Connected;
        /// <summary>
        /// Drives the Expand or Collapse steps. btnAddCollapse_Click disposes it and replaces it on
        /// each click.
        /// </summary>
        private System.Timers.Timer resize;

        public enum EMode { Connected, All }

        public static MainWindow Instance
        {
            get
            {
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Returns false when the process should not go on, and the constructor then exits. Any
        /// exception is logged and rethrown, so the constructor's catch shows the shutdown message.
        /// </summary>
        public bool Initialize()
        {
            try
            {
                CommandLine commandLine = new CommandLine(Environment.GetCommandLineArgs());
                // The uninstall, startup and relaunch flags are read as static members of
                // CommandLine after it is built from the process arguments.
                if (CommandLine.UninstallInProgress)
                {
                    // During an uninstall, every process named "Flow" is killed, including this
                    // one if it carries that name.
                    foreach (Process proc in Process.GetProcessesByName("Flow"))
                    {
                        proc.Kill();
                    }
                    return false;
                }

                // Get current folder so interface files can be loaded.
                Environment.CurrentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                // Information from FlowCore might be needed by FlowSetupFiles.
                SmartAudioConfiguration.CreateConfiguration();

                if (CommandLine.LaunchSaOnStartup)
                {
                    OpenSmartAudioGui();
                }

                // Counts processes with this executable's name in the current session only, and
                // this process is one of them. Example: one instance in each of two sessions gives
                // a count of 1 here, so the instance is not treated as a duplicate.
                Process[] runningProcesses = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location));
                var currentSessionID = Process.GetCurrentProcess().SessionId;
                CommandLine.FlowAlreadyOpen = runningProcesses.Count(c => c.SessionId == currentSessionID) > 1;

                // A second instance goes on only when started with ErrorRelaunch.
                if (CommandLine.FlowAlreadyOpen && !CommandLine.ErrorRelaunch)
                {
                    return false;
                }

                // Captures the UI culture name before SetLocale. If the current UI culture differs
                // afterwards, new threads default to the captured name.
                string sysCulture = CultureInfo.CurrentUICulture.Name;
                var localization = new SetLocalization();
                localization.SetLocale(sysCulture, 1);

                // DatabaseAccess uses SharedUtil.BrandingType! So language and BrandingType must be establish before.
                if (sysCulture != CultureInfo.CurrentUICulture.Name)
                {
                    CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(sysCulture);
                    CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(sysCulture);
                }

                // FlowSetupFiles mediator handler.
                AudioMediator.Instance.Register(Messages.WdmNotification, (param) =>
                {
                    this.ResetEndpointList();
                });

                this.mSkin = new SkinClass();

                // Spit out some startup info.
                FlowLog.Log("FlowTray:MainWindow:Initialize()", Severity.Info, "Branding type=" + SharedUtils.BrandingType);
            }
            catch (Exception ex)
            {
                FlowLog.Log("FlowTray:MainWindow:Initialize()", Severity.Error, ex);
                throw ex;
            }

            return true;
        }

        /// <summary>
        /// Initialize must run before InitializeComponent so that an exit happens before any window
        /// content is created. Any exception shows a message, saves the log and ends the process.
        /// </summary>
        public MainWindow()
        {
            try
            {
                // Perform initialization
                if (Initialize() == false)
                {
                    Environment.Exit(0);
                    return;
                }

                // Published before InitializeComponent, so handlers raised while the window is
                // built can already reach this instance.
                Instance = this;
                RegistryUtils.IsAvailable();

                InitializeComponent();
                InitDeviceNotifications();

                // Make sure that we set the position of the windows, so next time FlowTray launches app will be displayed correctly.  

                // Set position so runs at screen resolution.               
                SetWindowPosition();

                //++ Adjust fonts font size to fit in localized strings.
                this.tbHpTitle.FontSize = new FontSizeHelper(this.tbHpTitle, 14, 83, 177).FontSize;

                // These buttons' DataContext holds the pack URI of their image. The false values
                // give the starting state of the endpoint-mode controls that btnEpConnected_Click
                // later toggles.
                btnDev.DataContext = "pack://application:,,,/FlowTraySkin;component/Resources/Images/Dev.png";
                btnMic.DataContext = "pack://application:,,,/FlowTraySkin;component/Resources/Images/Mic.png";
                btnSpk.DataContext = "pack://application:,,,/FlowTraySkin;component/Resources/Images/MuteOff.png";
                btnEpConnected.DataContext = false;
                gridEpDropdown.DataContext = false;
                btnEpAll.DataContext = false;
                RowEp1.DataContext = false;
                RowEp2.DataContext = false;
                imgAdd.DataContext = false;

                if (SmartAudioConfiguration.Instance.DesktopGuiEnabled || SmartAudioConfiguration.Instance.SliceGuiEnabled)
                {
                    tbFollower.Visibility = Visibility.Hidden;
                    tbFollowerDesc.Visibility = Visibility.Hidden;
                    imgAdd.DataContext = true;
                }

                chkAllowFollower.Visibility = SmartAudioConfiguration.Instance.SliceGuiEnabled || SmartAudioConfiguration.Instance.DesktopGuiEnabled ? Visibility.Hidden : Visibility.Visible;

                // If ModeStatus cannot be read, Voice is written back, so the monitor and later
                // reads find a value.
                int mode = -1;
                if (RegistryUtils.ReadInt32(Microsoft.Win32.RegistryHive.LocalMachine, GlobalDefinitions.AppSyncKey, "ModeStatus", ref mode) == false)
                {
                    mode = (int)GlobalDefinitions.OutputModeValues.Voice;
                    RegistryUtils.WriteInt32(Microsoft.Win32.RegistryHive.LocalMachine, GlobalDefinitions.AppSyncKey, "ModeStatus", mode);
                }

                SetEditModeImage((GlobalDefinitions.OutputModeValues)mode);

                // SetEditModeImage only queued its update with BeginInvoke. That update runs after
                // this 3 is set, and overwrites it when the mode is Music, Voice or Movie.
                imgSoundMode.DataContext = 3; // default for initialization in case SA is not running

                try
                {
                    // A failure to find or create the tray icon is logged, and the constructor
                    // carries on.
                    mTaskBar = (TaskbarIcon)FindResource("FlowNotifyIcon");
                    mTaskBar.ForceCreate(false);
                    mTaskBar.ToolTipText = SharedUtils.BrandingString;
                    mTaskBar.DataContext = mCommands;
                }
                catch (Exception ex2)
                {
                    FlowLog.Log("MainWindow: FindResource exception=", Severity.Error, ex2);
                }

                // Load up the proper icon.
                GetIcon(GlobalDefinitions.IconStates.Main);

                // Both checkboxes mirror stored options: chkDontShow is the inverse of
                // ShowHelperAdd.
                imgBranding.DataContext = SharedUtils.BrandingType;
                chkAllowFollower.IsChecked = mDatabase.FollowSkypeLync;
                chkDontShow.IsChecked = !mDatabase.ShowHelperAdd;

                // Both monitors are created with 0 as their default and raise the same handler,
                // which runs each change on its own thread.
                this.mRegMonitorMode = new RegistryMonitor<int>(Microsoft.Win32.RegistryHive.LocalMachine, GlobalDefinitions.AppSyncKey, "ModeStatus", 0);
                this.mRegMonitorMode.RegistryKeyChangedEvent += new EventHandler(this.OnRegistryKeyChanged);
                this.mRegMonitorMode.Start();

                this.mRegMonitorUtil = new RegistryMonitor<int>(Microsoft.Win32.RegistryHive.LocalMachine, GlobalDefinitions.AppSyncKey, "UtilStatus", 0);
                this.mRegMonitorUtil.RegistryKeyChangedEvent += new EventHandler(this.OnRegistryKeyChanged);
                this.mRegMonitorUtil.Start();

                // With the helper panel hidden, the window starts 400 narrower and 400 further
                // right, so its right edge stays put. Both borders are set to zero width, the same
                // state Collapse ends in. Otherwise the panel is open and the expand button is
                // hidden.
                if (mDatabase.ShowHelperAdd == false)
                {
                    Left = Left + 400;
                    Width = Width - 400;

                    bdrAdd.Width = 0;
                    bdrTemp.Width = 0;
                }
                else
                {
                    btnAddExpand.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                // Logs the current stack trace, then the exception. If Environment.Exit itself
                // throws, the process is killed.
                FlowLog.Log("FlowTray:MainWindow:MainWindow()", Severity.Error, new StackTrace().ToString());
                FlowLog.Log("FlowTray:MainWindow:MainWindow()", Severity.Error, ex);

                MessageBox.Show("Error occured, Flow will now shutdown.", "Flow");
                FlowLog.SaveOnExit();
                try
                {
                    System.Environment.Exit(0);
                }
                catch (Exception)
                {
                    Process.GetCurrentProcess().Kill();
                }
            }
        }

        /// <summary>
        /// Runs once the visual tree exists, which the container lookups in ResetEndpointList
        /// depend on. It then sets the normal translucent look: opacity 0.93 with blur.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ResetEndpointList();
            this.Opacity = 0.93;
            new Fader().EnableBlur(this, true);
        }

        public void ResetEndpointList()
        {
            ResetEndpointList(false);
        }

        /// <summary>
        /// The error flag limits retries to one. A failure in the deferred pass with error false
        /// rebuilds once with true, and a second failure is only logged.
        /// </summary>
        public void ResetEndpointList(bool error)
        {
            // Detaches the old list before the repository refills it, so the view does not show a
            // list being rebuilt.
            lvEndpoints.ItemsSource = null;
            lvEndpoints.DataContext = null;
            // Passes true when the mode is All, so the repository also gathers unplugged
            // endpoints.
            mEndpoints.GetEndpointList(mCurrentMode != (int)EMode.Connected);

            mEndpointVol.Clear();
            mEndpoints.mCurrentEndpointList = mCurrentMode == (int)EMode.Connected ? mEndpoints.mActiveEndpointList : mEndpoints.mUnpluggedEndpointsList;

            lvEndpoints.ItemsSource = mEndpoints.mCurrentEndpointList;
            lvEndpoints.DataContext = mEndpoints.mCurrentEndpointList;

            // Runs at Background priority so the ListView has generated item containers before
            // they are looked up by index.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    int i = 0;
                    foreach (AudioEndpoint epInner in mEndpoints.mCurrentEndpointList)
                    {
                        try
                        {
                            // A row that is not generated, for example one scrolled out of view,
                            // has no container. It is scrolled into view and an empty
                            // ApplicationIdle operation is waited on so layout can run, then the
                            // lookup is tried again.
                            ListViewItem lvItem = (ListViewItem)lvEndpoints.ItemContainerGenerator.ContainerFromIndex(i);
                            if (lvItem == null)
                            {
                                lvEndpoints.ScrollIntoView(lvEndpoints.Items[i]);
                                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() => { })).Wait();
                                lvItem = (ListViewItem)lvEndpoints.ItemContainerGenerator.ContainerFromIndex(i);
                            }
                            
                            if (lvItem != null)
                            {
                                // Named elements are found through the row's ContentPresenter and
                                // its ContentTemplate, because they belong to the data template
                                // rather than to the item.
                                ContentPresenter templatedParent = Helper.FindVisualChild<ContentPresenter>(lvItem);
                                DataTemplate dt = templatedParent.ContentTemplate;

                                epInner.imgProgress = (Image)dt.FindName("imgProgress", templatedParent);

                                EndpointSlider epSlider = new EndpointSlider();
                                epSlider.endpoint = epInner;
                                mEndpointVol.Add(epSlider);

                                // Only plugged endpoints get a slider. The slider's ValueChanged
                                // drives the endpoint, and the endpoint's ExternalVolumeChanged
                                // drives the slider. Both handlers are attached before Value is
                                // set, so this assignment raises ValueChanged whenever it changes
                                // the slider's value.
                                if (epInner.IsUnplugged == false)
                                {
                                    mEndpointVol[i].slider = (Slider)dt.FindName("sliderVolume", templatedParent);
                                    mEndpointVol[i].slider.ValueChanged += mEndpointVol[i].sliderVolume_ValueChanged;
                                    epInner.epVolume.ExternalVolumeChanged += mEndpointVol[i].externalVolume_ValueChanged;
                                    mEndpointVol[i].slider.Value = epInner.epVolume.Volume;
                                }

                                TextBlock tbTitle = (TextBlock)dt.FindName("tbTitle", templatedParent);
                                // Analog and USB1 endpoints show ShortName, and all others show
                                // Name.
                                tbTitle.Text = epInner.IsAnalog || epInner.IsUSB1 ? epInner.ShortName : epInner.Name;

                                // The mute image's DataContext carries the endpoint's muted state,
                                // and the button's Click goes straight to the endpoint volume's
                                // handler.
                                epSlider.muteImage = (Image)dt.FindName("imgMute", templatedParent);
                                epSlider.muteImage.DataContext = epInner.epVolume.Muted;

                                epSlider.muteButton = (Button)dt.FindName("btnMute", templatedParent);
                                epSlider.muteButton.Click += epInner.epVolume.btnMute_Click;
                            }
                            // Peak callbacks and the endpoint timer are wired even when no row
                            // container was found, unless an earlier step threw.
                            epInner.UpdateEndpointUI += this.UpdateEndpointUIPeak;
                            epInner.ResetPeakImageWidth += this.ResetPeakImageWidth;
                            epInner.timer.Start();
                        }
                        catch (Exception epex)
                        {
                            FlowLog.Log("FlowTray:MainWindow:ResetEndpointList()", Severity.Error, "Inner loop", epex);
                        }
                        // Advanced after a failure too, so i keeps matching the endpoint's
                        // position in the list and in the ListView.
                        ++i;
                    }
                }
                catch (Exception ex)
                {
                    FlowLog.Log("FlowTray:MainWindow:ResetEndpointList()", Severity.Error, ex);
                    if (error == false)
                    {
                        ResetEndpointList(true);
                    }
                }
            }));
        }

        /// <summary>
        /// Called to clear the peak level meter of the controlled endpoint. 
        /// </summary>
        private void ResetPeakImageWidth(object imgProgress)
        {
            // Callers may be on any thread. The call is re-run synchronously on the UI thread
            // before the Image is touched.
            if (this.Dispatcher.CheckAccess() == false)
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.ResetPeakImageWidth(imgProgress);
                });
                return;
            }

            // Clear level meter.
            ((Image)imgProgress).Width = 0;
        }

        /// <summary>
        /// Called to set the peak level of the controlled endpoint. 
        /// </summary>
        private void UpdateEndpointUIPeak(object imgProgress, float peak, ref int prev)
        {
            // prev counts consecutive zero readings. Example: peak 0.5 sets width 160 and prev to
            // -1. Zeros then take prev to 0, 1, 2 and 3, so the meter clears on the fourth silent
            // reading, which keeps short gaps from flickering it.
            if (imgProgress != null)
            {
                if (peak != 0)
                {
                    ((Image)imgProgress).Width = peak * 320;
                    prev = -1;
                }
                else
                {
                    prev++;
                }
                if (prev > 2)
                {
                    ((Image)imgProgress).Width = 0;
                }
            }
        }

        /// <summary>
        /// Called whenever the app needs to update / change the display icon.
        /// </summary>
        public void GetIcon(GlobalDefinitions.IconStates icon)
        {
            // Marshals to the UI thread like ResetPeakImageWidth. The icon file is chosen by
            // BrandingType: 0 selects Branding1.ico and any other value Branding2.ico.
            if (this.Dispatcher.CheckAccess() == false)
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.GetIcon(icon);
                });
                return;
            }

            Uri uri = new Uri("pack://application:,,,/FlowTraySkin;component/Resources/Icons/" +
                (SharedUtils.BrandingType == 0 ? "Branding1.ico" : "Branding2.ico"), UriKind.Absolute);

            mTaskBar.IconSource = BitmapFrame.Create(uri);
        }

        /// <summary>
        /// Kills the process if Environment.Exit throws.
        /// </summary>
        public void CloseFlow()
        {
            try
            {
                Environment.Exit(0);
            }
            catch (Exception)
            {
                Process.GetCurrentProcess().Kill();
            }
        }

        private void SetWindowPosition()
        {
            // Anchors the window to the bottom-right of the work area. Example: a 1920x1040 work
            // area gives Left 1120 and Top 480.
            this.Left = System.Windows.SystemParameters.WorkArea.Width - 800;
            this.Top = System.Windows.SystemParameters.WorkArea.Height - 560;
        }

        /// <summary>
        /// Moves the window to the bottom edge, shows it, then queues a 400 ms slide of Top back up
        /// to the work area height minus 560. From is read when the queued action runs, so the
        /// slide starts at the bottom edge, for example from 1040 up to 480.
        /// </summary>
        public void Window_Activated(object sender, EventArgs e)
        {
            this.Activate();
            this.Top = System.Windows.SystemParameters.WorkArea.Height;
            this.Visibility = Visibility.Visible;
            this.Show();
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new
            Action(() =>
            {
                DoubleAnimation ani = new DoubleAnimation(System.Windows.SystemParameters.WorkArea.Height - 560, new System.Windows.Duration(new TimeSpan(0, 0, 0, 0, 400)));
                ani.AccelerationRatio = 0.8;
                ani.From = this.Top;
                this.BeginAnimation(MainWindow.TopProperty, ani);
            }));
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The synchronous Invoke of an empty delegate at Background priority returns only after
        /// queued work of higher priority has been processed.
        /// </summary>
        public static void DoEvents()
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart
            (delegate { }));
        }

        private void ContextMenu_TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as TextBlock).Text = SharedUtils.BrandingString;
        }

        /// <summary>
        /// Builds the context menu from the selected endpoint's default roles. There is no menu
        /// when nothing is selected, when the endpoint is unplugged, or when it is the Com and Mul
        /// default for playback or for capture. Mul-only defaults get "CommMenu", Com-only defaults
        /// get "DefaultMenu", and others get "DefaultAndCommMenu".
        /// </summary>
        private void lvEndpoints_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ContextMenu menu = null;
            int idx = lvEndpoints.SelectedIndex;

            if (idx != -1)
            {
                var endpoint = mEndpoints.mCurrentEndpointList[idx];
                if (endpoint.IsUnplugged ||
                    (endpoint.IsDefaultPlaybackComEp && endpoint.IsDefaultPlaybackMulEp) ||
                    (endpoint.IsDefaultCaptureComEp && endpoint.IsDefaultCaptureMulEp))
                {
                    lvEndpoints.ContextMenu = null;
                    return;
                }

                if (endpoint.IsDefaultPlaybackMulEp ||
                    endpoint.IsDefaultCaptureMulEp)
                {
                    menu = (ContextMenu)lvEndpoints.FindResource("CommMenu");
                }
                else if (endpoint.IsDefaultPlaybackComEp ||
                         endpoint.IsDefaultCaptureComEp)
                {
                    menu = (ContextMenu)lvEndpoints.FindResource("DefaultMenu");
                }
                else
                {
                    menu = (ContextMenu)lvEndpoints.FindResource("DefaultAndCommMenu");
                }
            }
            else
            {
                lvEndpoints.ContextMenu = null;
                return;
            }
            // The menu's commands bind against mCommands, the same object the tray icon uses.
            menu.DataContext = mCommands;
            lvEndpoints.ContextMenu = menu;
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            mSkin.DisplayAboutBox();
        }

        /// <summary>
        /// ShowHelperAdd is stored as the inverse of the checkbox. Checking it also runs the panel
        /// toggle.
        /// </summary>
        private void btnDontShow_Click(object sender, RoutedEventArgs e)
        {
            if (chkDontShow.IsChecked == true)
            {
                btnAddCollapse_Click(null, null);
            }
            mDatabase.ShowHelperAdd = chkDontShow.IsChecked == false;
        }


        private void btnSmartAudio_Click(object sender, RoutedEventArgs e)
        {
            OpenSmartAudioGui();
        }

        /// <summary>
        /// Flips the mode and rebuilds the list, then passes the new All flag to each control that
        /// shows the mode.
        /// </summary>
        private void btnEpConnected_Click(object sender, RoutedEventArgs e)
        {
            mCurrentMode = (mCurrentMode == (int)EMode.Connected ? (int)EMode.All : (int)EMode.Connected);
            ResetEndpointList();

            btnEpConnected.DataContext = mCurrentMode == (int)EMode.All;
            gridEpDropdown.DataContext = mCurrentMode == (int)EMode.All;
            btnEpAll.DataContext = mCurrentMode == (int)EMode.All;

            RowEp1.DataContext = mCurrentMode == (int)EMode.All;
            RowEp2.DataContext = mCurrentMode == (int)EMode.All;
        }

        /// <summary>
        /// Slides the window down to the work area's bottom edge over 600 ms and hides it when the
        /// animation completes.
        /// </summary>
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            DoubleAnimation ani = new DoubleAnimation(System.Windows.SystemParameters.WorkArea.Height, new Duration(new TimeSpan(0, 0, 0, 0, 600)));
            ani.AccelerationRatio = 0.8;
            ani.From = this.Top;
            ani.Completed += delegate(object s1, EventArgs e1)
            {
                Hide();
            };
            this.BeginAnimation(MainWindow.TopProperty, ani);
        }

        /// <summary>
        /// Turns blur off and opacity to full during the animation, and picks the direction from
        /// bdrAdd being zero width. On expand, the window first grows 400 to the left while bdrTemp
        /// fills those 400, so the content does not jump. Each step then runs on a 5 ms timer tick.
        /// </summary>
        private void btnAddCollapse_Click(object sender, RoutedEventArgs e)
        {
            this.Opacity = 1;
            new Fader().EnableBlur(this, false);
            bool expand = bdrAdd.Width == 0;
            if (expand)
            {
                Left = Left - 400;
                Width = Width + 400;
                bdrTemp.Width = 400;
                btnAddExpand.Visibility = Visibility.Hidden;
            }
            // Disposing the previous timer keeps two step handlers from running at once on
            // repeated clicks.
            this.resize?.Dispose();
            this.resize = new System.Timers.Timer(5);
            if (expand)
                this.resize.Elapsed += this.Expand;
            else
                this.resize.Elapsed += this.Collapse;
            this.resize.Start();
        }

        /// <summary>
        /// Runs on a timer thread and steps synchronously on the UI thread. Each tick moves 8 from
        /// bdrAdd to bdrTemp, so from 400 it takes 50 ticks to reach 0. Then the window gives the
        /// 400 back on its left side, bdrTemp is cleared, the blur look returns and the expand
        /// button reappears.
        /// </summary>
        private void Collapse(object sender, ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(() =>
            {
                if (bdrAdd.Width > 0)
                {
                    bdrAdd.Width -= 8;
                    bdrTemp.Width += 8;
                }
                else
                {
                    this.resize.Stop();
                    Left = Left + 400;
                    Width = Width - 400;
                    this.bdrTemp.Width = 0;

                    this.Opacity = 0.93;
                    new Fader().EnableBlur(this, true);

                    btnAddExpand.Visibility = Visibility.Visible;

                }
            }));
        }

        /// <summary>
        /// Mirrors Collapse: 50 ticks of 8 take bdrAdd from 0 to 400 while bdrTemp shrinks from 400
        /// to 0. The window was already widened by btnAddCollapse_Click, so the last tick only
        /// clears bdrTemp and restores the blur.
        /// </summary>
        private void Expand(object sender, ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(() =>
            {
                if (bdrAdd.Width < 400)
                {
                    bdrAdd.Width += 8;
                    bdrTemp.Width -= 8;
                }
                else
                {
                    this.resize.Stop();
                    this.bdrTemp.Width = 0;

                    this.Opacity = 0.93;
                    new Fader().EnableBlur(this, true);
                }
            }));
        }

        /// <summary>
        /// Does nothing if the executable is not in SmartAudioFolder. If no process name contains
        /// its name, it is started with /controlpanel, and a background thread writes ShowGui to
        /// UtilStatus 4.5 s later. If one is already running, ShowGui is written at once.
        /// </summary>
        public void OpenSmartAudioGui()
        {
            var saPath = SmartAudioConfiguration.SmartAudioFolder + "\\SmartAudio3.exe";
            if (File.Exists(saPath))
            {
                if (Process.GetProcesses().FirstOrDefault(p => p.ProcessName.Contains("SmartAudio3")) == null)
                {
                    var saProcess = new Process()
                    {
                        StartInfo = new ProcessStartInfo
                        {
                            FileName = saPath,
                            WorkingDirectory = Path.GetDirectoryName(saPath),
                            Arguments = "/controlpanel"
                        }
                    };

                    saProcess.Start();
                    FlowLog.Log("FlowTray:MainWindow:OpenSmartAudioGui()", Severity.Info, "Launch SmartAudio");
                    // Wait for SA to load
                    Thread t = new Thread(new ThreadStart(() =>
                    {
                        Thread.Sleep(4500); // Wait for SA to load
                        RegistryUtils.WriteInt32(RegistryHive.LocalMachine, GlobalDefinitions.AppSyncKey, "UtilStatus", (int)GlobalDefinitions.UtilValues.ShowGui);
                    }));
                    t.Start();
                }
                else
                {
                    RegistryUtils.WriteInt32(RegistryHive.LocalMachine, GlobalDefinitions.AppSyncKey, "UtilStatus", (int)GlobalDefinitions.UtilValues.ShowGui);
                    FlowLog.Log("FlowTray:MainWindow:OpenSmartAudioGui()", Severity.Info, "Activate SmartAudio");
                }
            }
        }

        /// <summary>
        /// Invoke waits for the delegate, so this handler returns only after the one-second pause
        /// and the ShowProcess write.
        /// </summary>
        private void chkAllowFollower_Click(object sender, RoutedEventArgs e)
        {
            mDatabase.FollowSkypeLync = chkAllowFollower.IsChecked == true;
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new ThreadStart
            (delegate
            {
                System.Threading.Thread.Sleep(1000);
                RegistryUtils.WriteInt32(RegistryHive.LocalMachine, GlobalDefinitions.AppSyncKey, "UtilStatus", (int)GlobalDefinitions.UtilValues.ShowProcess);
            }));
        }

        private void Image_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as Image).DataContext = SharedUtils.BrandingType;
        }

        /// <summary>
        /// Serializes the handling of registry changes.
        /// </summary>
        public static object regMonitorLock = new object();

        /// <summary>
        /// Handles updating of the sound mode display and follower option used to 
        /// reflect external changes to Flow.
        /// </summary>
        private void OnRegistryKeyChanged(object sender, EventArgs e)
        {
            // Value and name are read from the event before the worker thread starts, so the
            // thread uses copies of them.
            int newValue = ((RegistryMonitor<Int32>.RegistryValueEventArgs)e).valueAfter;
            string type = ((RegistryMonitor<Int32>)sender).RegistryValueName;

            // Each change runs on its own thread. regMonitorLock lets only one run at a time,
            // though the threads may take the lock in any order.
            Thread t = new Thread(new ThreadStart(() =>
            {
                Monitor.Enter(regMonitorLock);

                try
                {
                    if (type == "ModeStatus")
                    {
                        LogSmartAudioEvent("ModeStatus", newValue);

                        // Bit 30 is stripped before the mode is shown. Example: 1073741826 (2^30 +
                        // 2) becomes 2.
                        const int MODE_CHANGING_FLAG = 1 << 30;
                        if ((newValue & MODE_CHANGING_FLAG) == MODE_CHANGING_FLAG)
                        {
                            newValue -= MODE_CHANGING_FLAG;
                        }
                        // SetEditModeImage queues its own UI update, so it can be called from this
                        // worker thread.
                        SetEditModeImage((GlobalDefinitions.OutputModeValues)newValue);
                    }
                    if (type == "UtilStatus")
                    {
                        LogSmartAudioEvent("UtilStatus", newValue);

                        // Only ReloadFollower is acted on here. It rereads the user options and
                        // updates the checkbox on the UI thread.
                        switch ((GlobalDefinitions.UtilValues)newValue)
                        {
                            case GlobalDefinitions.UtilValues.ReloadFollower:
                                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new
                                Action(() =>
                                {
                                    mDatabase.ReadUserOptions();
                                    chkAllowFollower.IsChecked = mDatabase.FollowSkypeLync;
                                }));
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    FlowLog.Log("FlowTray:MainWindow:OnRegistryKeyChanged", Severity.Error, ex);
                }
                finally
                {
                    Monitor.Exit(regMonitorLock);
                }
            }));
            t.Start();
        }

        /// <summary>
        /// Synchronize the sound mode image and text with the current mode.
        /// </summary>
        private void SetEditModeImage(GlobalDefinitions.OutputModeValues newVal)
        {
            // Music, Voice and Movie map to image values 1, 2 and 3 with their localized text. Any
            // other value leaves the display unchanged.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                switch (newVal)
                {
                    case GlobalDefinitions.OutputModeValues.Music:
                        imgSoundMode.DataContext = 1;
                        tbSoundMode.Text = NamedStrings.SA_MusicMode;
                        break;

                    case GlobalDefinitions.OutputModeValues.Voice:
                        imgSoundMode.DataContext = 2;
                        tbSoundMode.Text = NamedStrings.SA_VoiceMode;
                        break;

                    case GlobalDefinitions.OutputModeValues.Movie:
                        imgSoundMode.DataContext = 3;
                        tbSoundMode.Text = NamedStrings.SA_MovieMode;
                        break;

                    default:
                        break;
                }
            }));
        }

        /// <summary>
        /// Only UtilStatus with ReloadFollower is logged, so ModeStatus changes produce no entry
        /// here.
        /// </summary>
        private void LogSmartAudioEvent(string type, int mode)
        {
            if (type == "UtilStatus")
            {
                GlobalDefinitions.UtilValues realMode = (GlobalDefinitions.UtilValues)mode;
                switch (realMode)
                {
                    case GlobalDefinitions.UtilValues.ReloadFollower:
                        FlowLog.Log("FlowTray:MainWindow:LogSmartAudioEvent", Severity.Info, "Util Mode: Follower status changed");
                        break;
                }
            }
        }

        /// <summary>
        /// These buttons talk to the external program only by writing UtilStatus. Handled stops the
        /// click from bubbling further up the tree.
        /// </summary>
        private void btnDev_Click(object sender, RoutedEventArgs e)
        {
            RegistryUtils.WriteInt32(RegistryHive.LocalMachine, GlobalDefinitions.AppSyncKey, "UtilStatus", (int)GlobalDefinitions.UtilValues.ShowGui);
            e.Handled = true;
        }

        private void btnMic_Click(object sender, RoutedEventArgs e)
        {
            RegistryUtils.WriteInt32(RegistryHive.LocalMachine, GlobalDefinitions.AppSyncKey, "UtilStatus", (int)GlobalDefinitions.UtilValues.ToggleMic);
            e.Handled = true;
        }

        private void btnSpk_Click(object sender, RoutedEventArgs e)
        {
            RegistryUtils.WriteInt32(RegistryHive.LocalMachine, GlobalDefinitions.AppSyncKey, "UtilStatus", (int)GlobalDefinitions.UtilValues.ToggleSpk);
            e.Handled = true;
        }
    }
}

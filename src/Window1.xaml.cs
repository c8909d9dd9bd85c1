/*
 * Drives an injected IInstallManager from a WPF test window: each click handler calls one manager
 * member and writes the resulting ReturnStatusType, data or exception message into text boxes.
 * Long operations (prepare-to-install, install, uninstall, PnP listening and network discovery)
 * follow one order: attach handlers to the manager's events, then call the operation. A completion
 * event later detaches those handlers, stops the single shared update timer and re-enables the
 * button that started the operation. Timer callbacks run on thread-pool threads and manager events
 * may too, so every control update they make is wrapped in a delegate and run through
 * Dispatcher.Invoke. Feature selection moves from Get Features Supported, which fills the
 * recommended and minimum lists, to the radio buttons that copy one of those lists into
 * m_featuresToInstallList, to Set Features To Install, which hands that list to the manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Threading;
using IXVEVO.CommonTypes.CSI;
using IXVEVO.CommonTools.CSI;
using IXVEVO.InstallManager.CSI;

namespace UserInterface_Test_WPF
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// Set once in the constructor. Every click logs through it in UpdateLastClicked, so it
        /// must be non-null before the first handler runs.
        /// </summary>
        ILogger m_logger;
        /// <summary>
        /// The single manager instance every handler drives. Handlers attached to its events stay
        /// attached until the matching UnSubscribe method removes them.
        /// </summary>
        IInstallManager m_installManager;

        /// <summary>
        /// Cache of the manager's flags as last read by Button_Read_Flags_Click. ResetAllObjects
        /// sets these five back to false without touching the manager.
        /// </summary>
        private bool m_isInitialized = false;
        private bool m_isRebootNeeded = false;
        private bool m_isRelaunch = false;
        private bool m_isUninstall = false;
        private bool m_isUpgrade = false;
        /// <summary>
        /// Network flags, refreshed only by Button_ReadNetworkFlags_Click. ResetAllObjects leaves
        /// them as they are.
        /// </summary>
        private bool m_isFireWallEnabled = false;
        private bool m_isIPv4Available = false;
        private bool m_isIPv6Available = false;
        private bool m_isNetworkDeviceDiscoveryDone = false;
        /// <summary>
        /// Counts status and completion events together and is shown in TextBox_NumEvents. It is
        /// zeroed in the constructor and by ResetAllObjects.
        /// </summary>
        private int m_eventCount;
        /// <summary>
        /// Written by the five discovery radio handlers and passed to StartNetworkDeviceDiscovery.
        /// It stays DISCOVERYTYPE_ALL until one of those handlers fires.
        /// </summary>
        private DeviceDiscoveryType m_discoveryType = DeviceDiscoveryType.DISCOVERYTYPE_ALL;


        /// <summary>
        /// Null until Button_GetFeaturesSupported_Click finds a non-empty feature list, which is
        /// why both radio handlers check for null before reading it.
        /// </summary>
        List<CustomerVisibleFeature> m_recommendedFeatureList;
        /// <summary>
        /// Subset of the recommended list holding only the features whose IsCritical is true, in
        /// the same order.
        /// </summary>
        List<CustomerVisibleFeature> m_minimumFeatureList;
        /// <summary>
        /// Starts as an empty list rather than null because the radio handlers call Clear on it
        /// with no null check. This is the list object Set Features To Install hands to the
        /// manager.
        /// </summary>
        List<CustomerVisibleFeature> m_featuresToInstallList = new List<CustomerVisibleFeature>();
        /// <summary>
        /// Filled by Get Discovered Devices; the list box holds DeviceData wrappers around these
        /// same printer objects.
        /// </summary>
        List<Installer_NetworkPrinter> m_discoveredDevices;

        //
        // Constructor
        //

        public Window1(ILogger logger,IInstallManager installManager)
        {
            // Builds the XAML-declared controls, so every named TextBox, Button and RadioButton
            // exists before any handler can reference it.
            InitializeComponent();

            m_logger = logger;
            m_installManager = installManager;
            m_eventCount = 0;
        }




        //
        // Button_x_Click Event Handlers
        //

        //
        // Exit our Customer User Interface Application
        //
        private void Button_Exit_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);
            if (m_installManager.IsInitialized == true)
            {
            }
            this.Close();
        }

        //
        // Initialize Installation Management Module Interface
        //
        private void Button_Initialize_Click(object sender, RoutedEventArgs e)
        {
            // Every click handler calls UpdateLastClicked first, so the last-clicked box and the
            // verbose log record the click even when the manager call below fails.
            UpdateLastClicked(sender);

            // Any status other than FinishedSuccess leaves the current install list untouched; the
            // status name is shown in both cases.
            ReturnStatusType returnStatus = m_installManager.Initialize();
            if (returnStatus.Equals(ReturnStatusType.FinishedSuccess))
            {
                // Start with an empty installable features list. This list is updated later
                // by selection controls on the test app.
                m_featuresToInstallList = new List<CustomerVisibleFeature>();
            }

            // Report results of the installation feature to user.
            TextBox_ReturnStatus.Text = returnStatus.ToString();
        }

        //
        // Clear all Controls...
        //
        private void Button_Clear_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);

            // Only the display is cleared. The cached flags, feature lists and event count
            // survive, unlike with the Reset button.
            ClearAllControls();
        }

        //
        // Reset the Installation Management Module Interface. This can be done
        // by clicking on the Reset Button as opposed to Exit and Restart.
        //
        private void Button_Reset_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);

            // Clears the display first, then drops the cached flags, event count and feature
            // lists. No manager member is called, so the manager's own state is unchanged by this
            // button.
            ClearAllControls();
            ResetAllObjects();
        }

        //
        // Flags...
        //
        private void Button_Read_Flags_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);
            
            // Cleared first so a status left by an earlier click does not remain after these reads
            // succeed.
            TextBox_ReturnStatus.Clear();
            StringBuilder flags = new StringBuilder("IsInitialized = ");
            
            try
            {
                // All five properties are read before any text is built, so if one throws, the
                // flag box keeps its previous contents and only the exception message appears.
                m_isInitialized = m_installManager.IsInitialized;
                m_isRebootNeeded = m_installManager.IsRebootNeeded;
                m_isRelaunch = m_installManager.IsReLaunch;
                m_isUninstall = m_installManager.IsUninstall;
                m_isUpgrade = m_installManager.IsUpgrade;

                // Produces one "Name = value" line per flag, each ending in CRLF, for example
                // "IsInitialized = True\r\nIsRebootNeeded = False\r\n...", since bool.ToString
                // gives "True" or "False".
                flags.Append(m_isInitialized.ToString())
                    .Append("\r\n")
                    .Append("IsRebootNeeded = ").Append(m_isRebootNeeded.ToString())
                    .Append("\r\n")
                    .Append("IsRelaunch = ").Append(m_isRelaunch.ToString())
                    .Append("\r\n")
                    .Append("IsUninstall = ").Append(m_isUninstall.ToString())
                    .Append("\r\n")
                    .Append("IsUpgrade = ").Append(m_isUpgrade.ToString())
                    .Append("\r\n");
                TextBox_FlagData.Text = flags.ToString();
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }
        }

        //
        // Get Product Info...
        //
        private void Button_GetProductInfo_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);

            try
            {
                // If ProductInfo is null, reading Title throws a NullReferenceException, and the
                // catch puts its message in the status box.
                TextBox_ReturnStatus.Text = m_installManager.ProductInfo.Title;
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }
        }

        //
        // Get Navigation Pages...
        //
        private void Button_GetNavigationPages_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);

            try
            {
                // Null and empty lists are reported differently: null gives "Null Nav page list."
                // and an empty list gives "0 Nav pages returned.".
                List<NavigationPageItem> list = m_installManager.NavigationPages;
                if (list != null)
                {
                    TextBox_ReturnStatus.Text = list.Count + " Nav pages returned.";
                }
                else
                {
                    TextBox_ReturnStatus.Text = "Null Nav page list.";
                }
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }

        }


        //
        // System Check
        //
        private void Button_GetSystemChecks_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);
            
            try
            {
                // The list is read but not displayed, and the status box is set empty on success,
                // so the only visible outcome is whether the read threw.
                List<SystemCheckClassificationType> scList = m_installManager.SystemChecks;
                TextBox_ReturnStatus.Text = "";
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }
        }

        private void Button_RunSystemChecks_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);
            
            try
            {
                // The result enum is shown by name, for example "FinishedSuccess"; any exception
                // replaces it with its message.
                ReturnStatusType returnStatus = m_installManager.RunSystemChecks(false);

                // Report results of the installation feature to user.
                TextBox_ReturnStatus.Text = returnStatus.ToString();
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }
        }

        //
        // Get Features Supported 
        //
        private void Button_GetFeaturesSupported_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);
            
            TextBox_ReturnStatus.Clear();
            
            try
            {
                // A null return makes features.Count throw, and the catch reports that as a
                // message while the supported box keeps its old text.
                List<CustomerVisibleFeature> features = m_installManager.InstallFeaturesAvailable;
                if (features.Count > 0)
                {
                    StringBuilder feats = new StringBuilder();
                    // Both lists are rebuilt from scratch on each successful call, so repeated
                    // clicks do not accumulate duplicate features.
                    m_recommendedFeatureList = new List<CustomerVisibleFeature>();
                    m_minimumFeatureList = new List<CustomerVisibleFeature>();

                    // Recommended is enabled whenever at least one feature exists. None of the
                    // code shown here disables it again.
                    RadioButton_SelectRecommended.IsEnabled = true;

                    // Every feature goes into the recommended list and into the display text. Only
                    // IsCritical features are also added to the minimum list.
                    foreach (CustomerVisibleFeature customerFeature in features)
                    {
                        m_recommendedFeatureList.Add(customerFeature);
                        // List used for Minimum selection
                        if (customerFeature.IsCritical)
                        {
                            m_minimumFeatureList.Add(customerFeature);
                        }

                        feats.Append(customerFeature.Name).Append("\r\n");
                    }

                    // Feature List items are different. We need the "Minimum" to run...
                    if (!m_recommendedFeatureList.Count.Equals(m_minimumFeatureList.Count))
                    {
                        RadioButton_SelectMinimum.IsEnabled = true;
                    }

                    TextBox_FeaturesSupported.Text = feats.ToString();
                }
                else
                {
                    // On this path the recommended and minimum lists and the radio enablement from
                    // an earlier call are kept unchanged.
                    TextBox_FeaturesSupported.Text = "No Features available to install.";
                }
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }
        }


        //
        // Select Recommended sets up the installation feature list
        // passed to CST upon a SetFeaturesToInstall() operation.
        //
        private void RadioButton_SelectRecommended_Checked(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);
            
            TextBox_FeaturesSelected.Clear();

            // First reset the installable features list.
            // This will reset to nothing, but setting the
            // rest of the features is easier that way. If
            // We kept dupes in there, we could have an issue.
            m_featuresToInstallList.Clear();

            // Guards against clicking before Get Features Supported has run (null) or after Reset
            // (empty). In either case the install list stays cleared and the selected box stays
            // blank.
            if (m_recommendedFeatureList != null)
            {
                if (m_recommendedFeatureList.Count > 0)
                {
                    StringBuilder feats = new StringBuilder();
                    // The install list receives the same feature objects held in the recommended
                    // list, in the same order, one entry per feature.
                    foreach (CustomerVisibleFeature customerFeature in m_recommendedFeatureList)
                    {
                        feats.Append(customerFeature.Name).Append("\r\n");

                        // Add the recommended features to the installable features list.
                        m_featuresToInstallList.Add(customerFeature);
                    }

                    TextBox_FeaturesSelected.Text = feats.ToString();
                }
            }
        }

        //
        // Select Minimum lets us setup the minimum features list...
        // in the Set method after "Recommended" feature list is set.
        //
        private void RadioButton_SelectMinimum_Checked(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);
            
            TextBox_FeaturesSelected.Clear();

            // First reset the installable features list.
            // This will reset to nothing, but setting the
            // rest of the features is easier that way. If
            // We kept dupes in there, we could have an issue.
            m_featuresToInstallList.Clear();
            
            // Same null and empty guards as Recommended. With no critical features the minimum
            // list is empty, so the install list ends empty.
            if (m_minimumFeatureList != null)
            {
                if (m_minimumFeatureList.Count > 0)
                {
                    StringBuilder feats = new StringBuilder();
                    foreach (CustomerVisibleFeature customerFeature in m_minimumFeatureList)
                    {
                        feats.Append(customerFeature.Name).Append("\r\n");
                        
                        // Add the minimum features to the installable features list.
                        m_featuresToInstallList.Add(customerFeature);
                    }

                    TextBox_FeaturesSelected.Text = feats.ToString();
                }
            }
        }

        //
        // Set Features To Install...
        //
        private void Button_SetFeaturesToInstall_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);
            
            TextBox_ReturnStatus.Clear();
            try
            {
                // Assigns the field's current list object. The radio handlers later clear and
                // refill that same object in place, while Initialize and Reset replace the field
                // with a new list instead.
                m_installManager.InstallFeaturesSelected = m_featuresToInstallList;
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }
        }

        //
        // Get Features To Install...
        //
        private void Button_GetFeaturesToInstall_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);
            
            TextBox_ReturnStatus.Clear();
            try
            {
                // Reads back from the manager rather than the local list, so the box shows what
                // the manager holds: a name per line, "<empty>" for an empty list, or "<null>".
                List<CustomerVisibleFeature> installFeatures = m_installManager.InstallFeaturesSelected;
                StringBuilder iFeats = new StringBuilder();

                if (installFeatures != null)
                {
                    if (installFeatures.Count > 0)
                    {
                       
                        foreach (CustomerVisibleFeature customerFeature in installFeatures)
                        {
                            iFeats.Append(customerFeature.Name).Append("\r\n");
                        }
                    }
                    else
                    {
                        iFeats.Append("<empty>");
                    }
                }
                else
                {
                    iFeats.Append("<null>");
                }

                TextBox_FeaturesToInstall.Text = iFeats.ToString();
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }
        
        }

        //
        // Prepare To Install
        //
        private void Button_PrepareToInstall_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);

            TextBox_ReturnStatus.Clear();
            // The button stays off until the completion event turns it back on, or until
            // PrepareToInstall throws.
            Button_PrepareToInstall.IsEnabled = false;
            try
            {
                // Subscribe to "Prepare To Install" Status Events...
                SubscribeToInstMgrPrepareToInstallEvents();

                // Start updating UI...
                StartPrepareToInstallUpdateTimer();

                // Handlers are attached and the 250 ms timer is started before this call, so
                // status events raised while it runs are not missed and the data-copied label
                // updates from the start.
                ReturnStatusType returnStatus = m_installManager.PrepareToInstall(true);
                TextBox_ReturnStatus.Text = returnStatus.ToString();
            }
            catch (Exception ex)
            {
                // The catch undoes the setup in reverse order, detaching the handlers, stopping
                // the timer and re-enabling the button, because otherwise only a completion event
                // would turn the button back on.
                TextBox_ReturnStatus.Text = ex.Message;
                UnSubscribeToInstMgrPrepareToInstallEvents();
                StopUpdateTimer();
                Button_PrepareToInstall.IsEnabled = true;
            }
        }




        //
        // Plug and Play...
        //
        private void Button_SuppressPnP_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);

            TextBox_ReturnStatus.Clear();
            try
            {
                // No events are subscribed for this call, so its returned status is the only
                // feedback.
                ReturnStatusType returnStatus = m_installManager.SuppressPnPEvents();

                // Report results of the installation feature to user.
                TextBox_ReturnStatus.Text = returnStatus.ToString();
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }
        }


        //
        // Listen For Plug and Play (PnP)...
        //
        private void Button_ListenForPnPEvents_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);
            
            TextBox_ReturnStatus.Clear();

            // Both PnP buttons stay off until a connect-complete event turns them back on, or
            // until ListenForPnPEvents throws.
            Button_ListenForPnPEvents.IsEnabled = false;
            Button_StopListeningForPnPEvents.IsEnabled = false;
            try
            {
                // Subscribe to Plug and Play connection events.
                SubscribeToPnPConnectEvents();

                // No timer is started here. OnInstMgr_CompleteEvent starts the PnP timer when a
                // PNPCONNECTSTART event arrives.
                ReturnStatusType returnStatus = m_installManager.ListenForPnPEvents();
                TextBox_ReturnStatus.Text = returnStatus.ToString();
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
                // Detaching here matters for retries: each += adds another copy of the handler, so
                // a second click without this removal would handle every event twice.
                UnSubscribeToPnPConnectEvents();
                Button_ListenForPnPEvents.IsEnabled = true;
                Button_StopListeningForPnPEvents.IsEnabled = true;
            }
        }


        //
        // Install...
        //
        private void Button_Install_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);
            
            TextBox_ReturnStatus.Clear();
            // Disabled until the INSTALL completion case in UpdateCompletionEventInfo re-enables
            // it, or until the catch below does.
            Button_Install.IsEnabled = false;
            try
            {
                // Subscribe to Install Status Events...
                SubscribeToInstMgrInstallEvents();

                // Start update timer to feed status to UI...
                StartInstallUpdateTimer();

                // Same order as Prepare To Install: handlers and the 250 ms timer are set up
                // first, then the call.
                ReturnStatusType returnStatus = m_installManager.Install(true, null);
                TextBox_ReturnStatus.Text = returnStatus.ToString();
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
                UnSubscribeToInstMgrInstallEvents();
                StopUpdateTimer();
                Button_Install.IsEnabled = true;
            }
        }

        private void Button_FinishInstall_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);

            TextBox_ReturnStatus.Clear();
            try
            {
                TextBox_ReturnStatus.Text = String.Empty;
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }
        }

        private void Button_GetFeaturesInstalled_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);

            TextBox_ReturnStatus.Clear();
            try
            {
                List<CustomerVisibleFeature> installedFeaturesList = new List<CustomerVisibleFeature>();
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }
        
        }

        //
        // Get Printer Port...
        //
        private void Button_GetPrinterPort_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);

            TextBox_ReturnStatus.Clear();
            try
            {
                // Shows the port name of the manager's current network printer port. If that port
                // object is null, the access throws and the message goes to the status box.
                TextBox_GetPrinterPort.Text = m_installManager.CurrentNetworkPrinterPort.PortName;
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }
        }

        //
        // Un-Install
        //
        private void Button_Uninstall_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);


            TextBox_ReturnStatus.Clear();
            // Only the button state and the event subscription are set up. Uninstall starts no
            // timer, so no data-copied label changes while it runs.
            Button_Uninstall.IsEnabled = false;
            try
            {
                // Subscribe to Install Status Events...
                SubscribeToInstMgrUninstallEvents();

                ReturnStatusType returnStatus = m_installManager.Uninstall(true);
                TextBox_ReturnStatus.Text = returnStatus.ToString();
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
                UnSubscribeToInstMgrUninstallEvents();
                Button_Uninstall.IsEnabled = true;
            }
        }


        private void Button_UnsuppressPnP_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);
            
            TextBox_ReturnStatus.Clear();
            try
            {
                // Reverses Button_SuppressPnP_Click and, like it, attaches no event handlers.
                ReturnStatusType returnStatus = m_installManager.UnSuppressPnPEvents();

                // Report results of the installation feature to user.
                TextBox_ReturnStatus.Text = returnStatus.ToString();
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }
        }


        //
        // Stop Listening For Plug and Play (PnP)...
        //
        private void Button_StopListeningForPnPEvents_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);

            TextBox_ReturnStatus.Clear();
            try
            {
                // The PnP handlers are not detached here. OnInstMgr_CompleteEvent removes them on
                // a connect-complete or disconnect event.
                ReturnStatusType returnStatus = m_installManager.StopListeningForPnPEvents();
                TextBox_ReturnStatus.Text = returnStatus.ToString();
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }
        }




        //
        // Connections Supported 
        //
        private void Button_GetConnectionsSupported_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);
            
            TextBox_ReturnStatus.Clear();
            try
            {
                List<DeviceConnectionType> connections = m_installManager.ConnectionsSupported;
                StringBuilder conns = new StringBuilder();

                if (connections != null)
                {
                    foreach (DeviceConnectionType connection in connections)
                    {
                        // Build a message...
                        conns.Append(connection.ToString()).Append("\r\n");

                        // Only USB and WIRED map to a radio button (WIRED enables the network
                        // one). Any other connection type is listed as text but enables nothing.
                        switch (connection)
                        {
                            case DeviceConnectionType.USB:
                                RadioButton_SelectUSB.IsEnabled = true;
                                break;
                            case DeviceConnectionType.WIRED:
                                RadioButton_SelectNetwork.IsEnabled = true;
                                break;
                            default:
                                break;
                        }
                    }

                    // Tested after the loop, so "<empty>" appears only when no connection names
                    // were appended.
                    if (connections.Count == 0)
                    {
                        conns.Append("<empty>");
                    }
                }
                else
                {
                    conns.Append("<null>");
                }

                TextBox_ConnectionsSupported.Text = conns.ToString();
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }
        }

        //
        // Set Connection Selection for Printer Device connection
        //
        private void Button_SetConnectionsSelected_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);
            
            TextBox_ReturnStatus.Clear();
            try
            {
                // IsChecked is a nullable bool, so "== true" treats unchecked and indeterminate
                // alike. USB is tested first, so it wins if both report checked.
                if (RadioButton_SelectUSB.IsChecked == true)
                {
                    m_installManager.ConnectionSelection = DeviceConnectionType.USB;
                }
                else if (RadioButton_SelectNetwork.IsChecked == true)
                {
                    m_installManager.ConnectionSelection = DeviceConnectionType.WIRED;
                }
                else
                {
                    // When neither radio is checked, the manager's current selection is left
                    // unchanged.
                    TextBox_ReturnStatus.Text = "No connection selected.";
                }
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }
        }

        //
        // Select Connection 
        //
        private void Button_GetConnectionsSelected_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);
            
            TextBox_ReturnStatus.Clear();
            try
            {
                // Shown as the enum name, for example "USB" or "WIRED".
                DeviceConnectionType connection = m_installManager.ConnectionSelection;
                TextBox_ConnectionSelected.Text = connection.ToString();
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }
        }

        //
        // Flags...
        //
        private void Button_ReadNetworkFlags_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);
            
            TextBox_ReturnStatus.Clear();
            StringBuilder flags = new StringBuilder("IsFireWallEnabled = ");

            try
            {
                // Uses the same read-everything-then-format order as the install flags, so a
                // failed read leaves the network flag box unchanged.
                m_isFireWallEnabled = m_installManager.IsFireWallEnabled;
                m_isIPv4Available = m_installManager.IsIPv4Available;
                m_isIPv6Available = m_installManager.IsIPv6Available;
                m_isNetworkDeviceDiscoveryDone = m_installManager.IsNetworkDeviceDiscoveryDone;

                flags.Append(m_isFireWallEnabled.ToString())
                    .Append("\r\n")
                    .Append("IsIPv4Available = ").Append(m_isIPv4Available.ToString())
                    .Append("\r\n")
                    .Append("IsIPv6Available = ").Append(m_isIPv6Available.ToString())
                    .Append("\r\n")
                    .Append("IsNetworkDeviceDiscoveryDone = ").Append(m_isNetworkDeviceDiscoveryDone.ToString())
                    .Append("\r\n");
                TextBox_NetworkFlagData.Text = flags.ToString();
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }
        }

        private void RadioButton_IPv4Address_Checked(object sender, RoutedEventArgs e)
        {
            // These five handlers only store the choice. Nothing reaches the manager until Start
            // Discovery, and unlike the other handlers they do not call UpdateLastClicked.
            m_discoveryType = DeviceDiscoveryType.DISCOVERYTYPE_IPADDRESS_IPV4;
        }

        private void RadioButton_IPv6Address_Checked(object sender, RoutedEventArgs e)
        {
            m_discoveryType = DeviceDiscoveryType.DISCOVERYTYPE_IPADDRESS_IPV6;
        }

        private void RadioButton_Hostname_Checked(object sender, RoutedEventArgs e)
        {
            m_discoveryType = DeviceDiscoveryType.DISCOVERYTYPE_HOSTNAME;
        }

        private void RadioButton_HardwareAddress_Checked(object sender, RoutedEventArgs e)
        {
            m_discoveryType = DeviceDiscoveryType.DISCOVERYTYPE_HARDWAREADDRESS;
        }

        private void RadioButton_All_Checked(object sender, RoutedEventArgs e)
        {
            m_discoveryType = DeviceDiscoveryType.DISCOVERYTYPE_ALL;
        }



        //
        // Start Network Discovery..
        //
        private void Button_StartDiscovery_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);
            TextBox_ReturnStatus.Clear();
            // Reset before the call so this run's bar starts at 0. Status events, Get Progress and
            // Stop Discovery move it later.
            ProgressBar_NetworkDiscovery.Value = 0;
            TextBox_PrintersFound.Text = string.Empty;

            try
            {
                // Subscribe to network discovery events.
                SubscribeToNetworkConnectEvents();
                
                // Clear off old results
                ListBox_NetworkPrinters.Items.Clear();
                // Handlers are attached before this call so a discovery-complete event is caught.
                // The search string and input string come straight from the text boxes, and the
                // discovery type comes from m_discoveryType.
                ReturnStatusType returnStatus = m_installManager.StartNetworkDeviceDiscovery(TextBox_SearchString.Text, 
                                                                                             TextBox_InputString.Text, 
                                                                                             m_discoveryType);
                TextBox_ReturnStatus.Text = returnStatus.ToString();
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }
        }

        //
        // Stop a Dicovery in place...
        //
        private void Button_StopDiscovery_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);

            TextBox_ReturnStatus.Clear();
            try
            {
                // Stopping does not detach the discovery handlers. Only a NETWORKDISCOVERYCOMPLETE
                // completion event does that.
                ReturnStatusType returnStatus = m_installManager.StopNetworkDeviceDiscovery();
                // Report results of the feature to user.
                TextBox_ReturnStatus.Text = returnStatus.ToString();
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }

            // Update progress bar at least once...
            ProgressBar_NetworkDiscovery.Value = m_installManager.NetworkDeviceDiscoveryPercentComplete;
        }

        //
        // Get the Results from the Dicovery...
        //
        private void Button_GetDiscoveredDevices_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);
            
            TextBox_ReturnStatus.Clear();
            try
            {
                //Clear off old stuff...
                ListBox_NetworkPrinters.Items.Clear();
                // If the result is null, Count throws and the catch shows the message; by then the
                // list box has already been emptied.
                m_discoveredDevices = m_installManager.GetDiscoveredNetworkDevices();
                TextBox_PrintersFound.Text = m_discoveredDevices.Count.ToString();
                foreach(Installer_NetworkPrinter item in m_discoveredDevices)
                {
                    // Each printer is wrapped in a DeviceData for display. Build IP Print Path
                    // reads the printer back through that wrapper's device field.
                    ListBox_NetworkPrinters.Items.Add(new DeviceData(item));
                }
                // This success text is written by the handler itself; the manager call here
                // returns the device list, not a status.
                TextBox_ReturnStatus.Text = "FinishedSuccess";
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }
        }

        //
        // Build the discovered printer's IP print path...
        //
        private void Button_BuildIPPrintPath_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);
            TextBox_ReturnStatus.Clear();
            try
            {
                // Both checks must pass. With nothing selected, the handler shows a prompt and
                // calls nothing on the manager.
                if (ListBox_NetworkPrinters.Items.CurrentPosition >= 0 && ListBox_NetworkPrinters.SelectedItem != null)
                {
                    // The cast holds because the only items added to this list box are DeviceData
                    // objects, in Get Discovered Devices.
                    DeviceData dd = (DeviceData)ListBox_NetworkPrinters.SelectedItem;
                    Installer_NetworkPrinter iNP = dd.device;
                    ReturnStatusType returnStatus = m_installManager.BuildNetworkPrintPath(iNP);
                    TextBox_ReturnStatus.Text = returnStatus.ToString();
                }
                else
                {
                    TextBox_ReturnStatus.Text = "It might help if you select something...";
                }
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }
        }

        //
        // Network Discovery: Get Progress
        //
        private void Button_GetProgress_Click(object sender, RoutedEventArgs e)
        {
            UpdateLastClicked(sender);

            TextBox_ReturnStatus.Clear();
            try
            {
                // Note: Below is when we poll for percent complete status.
                ProgressBar_NetworkDiscovery.Value = m_installManager.NetworkDeviceDiscoveryPercentComplete;
                // As with Get Discovered Devices, this status text is written locally, since the
                // percent property returns only a number.
                TextBox_ReturnStatus.Text = "FinishedSuccess";
            }
            catch (Exception ex)
            {
                TextBox_ReturnStatus.Text = ex.Message;
            }
        }

        //
        // Cleanup/Utility methods...
        //
        private void ClearAllControls()
        {
            // Clears the status, flag, feature and connection boxes. Progress bars, percent boxes,
            // the network flag box, the printer list and the last-clicked box keep their contents.
            TextBox_NumEvents.Clear();
            TextBox_ReturnStatus.Clear();
            TextBox_StatusEvents.Clear();

            TextBox_FlagData.Clear();
            TextBox_FeaturesSupported.Clear();
            TextBox_FeaturesSelected.Clear();

            TextBox_FeaturesToInstall.Clear();

            TextBox_ConnectionsSupported.Clear();
            TextBox_ConnectionSelected.Clear();

            // Both connection radios end unchecked and disabled; only Get Connections Supported
            // turns them back on.
            RadioButton_SelectUSB.IsChecked = false;
            RadioButton_SelectUSB.IsEnabled = false;
            RadioButton_SelectNetwork.IsChecked = false;
            RadioButton_SelectNetwork.IsEnabled = false;    
        }

        /// <summary>
        /// For development/debugging information, we log the last button click...
        /// </summary>
        /// <param name="sender"></param>
        private void UpdateLastClicked(object sender)
        {
            // The control's content, so a button shows as "Install" and a radio button as
            // "Recommended".
            TextBox_LastClicked.Text = ((ContentControl)sender).Content.ToString();

            // Development/debugging...
            m_logger.LogVerbose("Button click:  " + TextBox_LastClicked.Text, LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
        }

        private void ResetAllObjects()
        {
            // Only window-side state is reset. m_discoveryType, the network flags,
            // m_discoveredDevices and the update timer are left as they are.
            m_isInitialized = false;
            m_isRebootNeeded = false;
            m_isRelaunch = false;
            m_isUninstall = false;
            m_isUpgrade = false;
            m_eventCount = 0;
            // New empty lists rather than null, so the radio handlers take their empty path and
            // leave the install list cleared.
            m_recommendedFeatureList = new List<CustomerVisibleFeature>();
            m_minimumFeatureList = new List<CustomerVisibleFeature>();
            m_featuresToInstallList = new List<CustomerVisibleFeature>();
        }


        //
        // Update User Interface for StatusEvents while PrepareToInstall is running
        //
        private void SubscribeToInstMgrPrepareToInstallEvents()
        {
            // The status and completion handlers are attached as a pair and detached as a pair by
            // UnSubscribeToInstMgrPrepareToInstallEvents.
            m_logger.LogVerbose("SubscribeToInstMgrPrepareToInstallEvents", LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
            m_installManager.StatusEvent += new EventHandler(OnInstMgr_StatusEvent);
            m_installManager.PrepareToInstallComplete += new EventHandler(OnInstMgr_CompleteEvent);
        }

        private void UnSubscribeToInstMgrPrepareToInstallEvents()
        {
            m_logger.LogVerbose("UnSubscribeToInstMgrPrepareToInstallEvents", LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
            // Removing a newly built EventHandler works because delegate removal compares target
            // and method, not instance, so each -= removes one earlier += of the same method.
            m_installManager.StatusEvent -= new EventHandler(OnInstMgr_StatusEvent);
            m_installManager.PrepareToInstallComplete -= new EventHandler(OnInstMgr_CompleteEvent);
        }


        //
        // Update User Interface for StatusEvents while Install is running
        //
        private void SubscribeToInstMgrInstallEvents()
        {
            m_logger.LogVerbose("SubscribeToInstMgrInstallEvents", LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
            // StatusEvent is shared by every operation. Each active Subscribe method adds its own
            // copy of OnInstMgr_StatusEvent, and each UnSubscribe removes one copy.
            m_installManager.StatusEvent += new EventHandler(OnInstMgr_StatusEvent);
            m_installManager.InstallComplete += new EventHandler(OnInstMgr_CompleteEvent);
        }

        private void UnSubscribeToInstMgrInstallEvents()
        {
            m_logger.LogVerbose("UnSubscribeToInstMgrInstallEvents", LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
            m_installManager.StatusEvent -= new EventHandler(OnInstMgr_StatusEvent);
            m_installManager.InstallComplete -= new EventHandler(OnInstMgr_CompleteEvent);
        }

        //
        // Update User Interface for StatusEvents while Uninstall is running
        //
        private void SubscribeToInstMgrUninstallEvents()
        {
            m_logger.LogVerbose("SubscribeToInstMgrUninstallEvents", LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
            // The matching completion case re-enables Button_Uninstall through
            // UpdateCompletionEventInfo once this event fires.
            m_installManager.StatusEvent += new EventHandler(OnInstMgr_StatusEvent);
            m_installManager.UninstallComplete += new EventHandler(OnInstMgr_CompleteEvent);
        }

        private void UnSubscribeToInstMgrUninstallEvents()
        {
            m_logger.LogVerbose("UnSubscribeToInstMgrUninstallEvents", LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
            m_installManager.StatusEvent -= new EventHandler(OnInstMgr_StatusEvent);
            m_installManager.UninstallComplete -= new EventHandler(OnInstMgr_CompleteEvent);
        }

        //
        // Update User Interface for StatusEvents while Plug and Play (PnP) is
        // running...
        //
        private void SubscribeToPnPConnectEvents()
        {
            m_logger.LogVerbose("SubscribeToPnPConnectEvents", LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
            // All three PnP events go to OnInstMgr_CompleteEvent, which tells them apart by
            // EventType: a start begins the PnP timer, while complete and disconnect tear
            // everything down.
            m_installManager.StatusEvent += new EventHandler(OnInstMgr_StatusEvent);
            m_installManager.PnPConnectStart += new EventHandler(OnInstMgr_CompleteEvent);
            m_installManager.PnPConnectComplete += new EventHandler(OnInstMgr_CompleteEvent);
            m_installManager.PnPDisconnect += new EventHandler(OnInstMgr_CompleteEvent);
        }

        private void UnSubscribeToPnPConnectEvents()
        {
            m_logger.LogVerbose("UnSubscribeToPnPConnectEvents", LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
            m_installManager.StatusEvent -= new EventHandler(OnInstMgr_StatusEvent);
            m_installManager.PnPConnectStart -= new EventHandler(OnInstMgr_CompleteEvent);
            m_installManager.PnPConnectComplete -= new EventHandler(OnInstMgr_CompleteEvent);
            m_installManager.PnPDisconnect -= new EventHandler(OnInstMgr_CompleteEvent);
        }

        //
        // Update User Interface for StatusEvents while Network connection (PnP) is
        // running...
        //
        private void SubscribeToNetworkConnectEvents()
        {
            m_logger.LogVerbose("SubscribeToNetworkConnectEvents", LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
            m_installManager.StatusEvent += new EventHandler(OnInstMgr_StatusEvent);
            // On this completion the handler only detaches; no timer is stopped and no button is
            // re-enabled for discovery.
            m_installManager.NetworkDeviceDiscoveryComplete += new EventHandler(OnInstMgr_CompleteEvent);
        }

        private void UnSubscribeToNetworkConnectEvents()
        {
            m_logger.LogVerbose("UnSubscribeToNetworkConnectEvents", LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
            m_installManager.StatusEvent -= new EventHandler(OnInstMgr_StatusEvent);
            m_installManager.NetworkDeviceDiscoveryComplete -= new EventHandler(OnInstMgr_CompleteEvent);
        }


        //
        // EventHandler for Installation Module Object Status notifications.
        //
        private void OnInstMgr_StatusEvent(object sender, EventArgs eArgs)
        {
            // Throws InvalidCastException if StatusEvent is raised with any EventArgs other than
            // StatusEventData.
            StatusEventData eventData = (StatusEventData)eArgs;
            m_eventCount++;
            UpdateStatusEventInfo(eventData, false);
        }

        //
        // EventHandler for Installation Module Object Completion Status notifications.
        //
        private void OnInstMgr_CompleteEvent(object sender, EventArgs eArgs)
        {
            // PnP start, complete and disconnect events also arrive here, so this cast covers
            // every event attached to this handler.
            CompletionEventData eventData = (CompletionEventData)eArgs;
            m_eventCount++;
            // Each case undoes the setup of the operation that finished. Clear_DataCopied then
            // zeroes all three data-copied labels and the discovery bar, not only the one
            // belonging to this operation.
            switch (eventData.EventType)
            {
                case StatusEventType.PREPARE_TO_INSTALL:
                    UnSubscribeToInstMgrPrepareToInstallEvents();
                    StopUpdateTimer();
                    Clear_DataCopied();
                    break;
                // The only place a timer starts from an event, since Listen For PnP Events does
                // not start one itself.
                case StatusEventType.PNPCONNECTSTART:
                    StartPnPUpdateTimer();
                    Clear_DataCopied();
                    break;
                case StatusEventType.PNPCONNECTCOMPLETE:
                    UnSubscribeToPnPConnectEvents();
                    StopUpdateTimer();
                    Clear_DataCopied();
                    break;
                case StatusEventType.PNPDISCONNECT: 
                    UnSubscribeToPnPConnectEvents();
                    StopUpdateTimer();
                    Clear_DataCopied();
                    break;
                // Discovery completion only detaches the handlers, so the progress bar keeps its
                // last value.
                case StatusEventType.NETWORKDISCOVERYCOMPLETE:
                    UnSubscribeToNetworkConnectEvents();
                    break;
                case StatusEventType.INSTALL:
                    UnSubscribeToInstMgrInstallEvents();
                    StopUpdateTimer();
                    Clear_DataCopied();
                    break;
                // Uninstall started no timer, so there is nothing to stop and no data-copied label
                // to clear.
                case StatusEventType.UNINSTALL:
                    UnSubscribeToInstMgrUninstallEvents();
                    break;

            }

            // Runs for every event type after the teardown above. Types without a case here still
            // append their text and update the event count.
            UpdateCompletionEventInfo(eventData, true);
        }


        //
        // Update UI for Running State...
        //
        private void UpdateStatusEventInfo(StatusEventData eventData, bool invoked)
        {
            // The closure captures eventData and reads the manager's percent properties when the
            // dispatcher runs it, not when the event was raised.
            System.Action updateUI = delegate()
            {
                // Appends rather than replaces, so the status box grows with each event until
                // Clear or Reset empties it.
                TextBox_StatusEvents.Text += eventData.ToString(true);

                TextBox_NumEvents.Text = m_eventCount.ToString();
                switch (eventData.EventType)
                {
                    case StatusEventType.PREPARE_TO_INSTALL:
                        // For PREPARE_TO_INSTALL, a manager percent such as 40 goes into both the
                        // text box and the bar, and the bar's value is then logged.
                        TextBox_PrepareToInstall_PercentComplete.Text = m_installManager.PrepareToInstallPercentComplete.ToString();
                        ProgressBar_PrepareToInstall.Value = m_installManager.PrepareToInstallPercentComplete;
                        m_logger.LogVerbose("PrepareToInstall Percent Complete : " + ProgressBar_PrepareToInstall.Value, LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
                        break;
                    // Only connect-complete status events move the PnP bar. Status events of other
                    // PnP types fall to default and change only the text and count.
                    case StatusEventType.PNPCONNECTCOMPLETE:
                        TextBox_PnP_PercentComplete.Text = m_installManager.PnPPercentComplete.ToString();
                        ProgressBar_PnP.Value = m_installManager.PnPPercentComplete;
                        m_logger.LogVerbose("Plug and Play Percent Complete : " + ProgressBar_PnP.Value, LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
                        break;
                    case StatusEventType.INSTALL:
                        TextBox_Install_PercentComplete.Text = m_installManager.InstallPercentComplete.ToString();
                        ProgressBar_Install.Value = m_installManager.InstallPercentComplete;
                        m_logger.LogVerbose("Install Percent Complete : " + ProgressBar_Install.Value, LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
                        break;
                    case StatusEventType.NETWORKDISCOVERYCOMPLETE:
                        ProgressBar_NetworkDiscovery.Value = m_installManager.NetworkDeviceDiscoveryPercentComplete;
                        m_logger.LogVerbose("Network Dicovery Percent Complete : " + ProgressBar_NetworkDiscovery.Value, LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
                        break;
                    case StatusEventType.UNINSTALL:
                        TextBox_Uninstall_PercentComplete.Text = m_installManager.UninstallPercentComplete.ToString();
                        ProgressBar_Uninstall.Value = m_installManager.UninstallPercentComplete;
                        m_logger.LogVerbose("UniInstall Percent Complete : " + ProgressBar_Uninstall.Value, LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
                        break;
                    default:
                        break;
                }
            };


            try
            {
                // Dispatcher.Invoke runs updateUI on the window's UI thread and waits for it, so
                // the thread that raised the event blocks until the controls are updated.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, updateUI);
            }
            catch (System.Exception ex)
            {
                // Failures in the UI update are logged and swallowed so they do not propagate back
                // into the code that raised the event.
                m_logger.LogVerbose("Test U/I UpdateStatusEventInfo Exception: " + ex.Message, LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
            }
        }



        //
        // UI Updates for Installing/Uninstalling State...
        //
        Timer m_updateTimer;

        /// <summary>
        /// Prepare To Install instance of timer
        /// </summary>
        /// <param name="p_state"></param>
        private void UpdatePrepareToInstall_DataCopied(object p_state)
        {
            // Called by the timer on a thread-pool thread every 250 ms. p_state is the timer
            // itself, because the one-argument Timer constructor uses the timer as its state, and
            // it is not read.
            System.Action updateUI = delegate()
            {
                // Shows the manager's current DataTransfered value as the label's content.
                TextBox_PrepareToInstall_DataCopiedValue.Content = m_installManager.DataTransfered;
            };

            try
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, updateUI);
            }
            catch (System.Exception ex)
            {
                m_logger.LogVerbose("Test U/I UpdatePrepareToInstall_DataCopied Exception: " + ex.Message, LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
            }
        }

        /// <summary>
        /// Install instance of timer
        /// </summary>
        /// <param name="p_state"></param>
        private void UpdateInstall_DataCopied(object p_state)
        {
            // Same pattern as the prepare-to-install callback, but it writes the install
            // data-copied label.
            System.Action updateUI = delegate()
            {
                TextBox_Install_DataCopiedValue.Content = m_installManager.DataTransfered;
            };

            try
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, updateUI);
            }
            catch (System.Exception ex)
            {
                m_logger.LogVerbose("Test U/I UpdateInstall_DataCopied Exception: " + ex.Message, LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
            }
        }

        //
        // Plug and Play (PnP) instance of timer...
        //
        private void UpdatePnP_DataCopied(object p_state)
        {
            // Driven by the timer that StartPnPUpdateTimer creates when a PnP start event arrives.
            System.Action updateUI = delegate()
            {
                TextBox_PnP_DataCopiedValue.Content = m_installManager.DataTransfered;
            };

            try
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, updateUI);
            }
            catch (System.Exception ex)
            {
                m_logger.LogVerbose("Test U/I UpdatePnP_DataCopied Exception: " + ex.Message, LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
            }
        }
        //
        // Network instance of timer...
        //
        private void UpdateNetwork_DataCopied(object p_state)
        {
            // Unlike the other three callbacks, this one moves the discovery progress bar instead
            // of setting a data-copied label.
            System.Action updateUI = delegate()
            {
                ProgressBar_NetworkDiscovery.Value = m_installManager.NetworkDeviceDiscoveryPercentComplete;
            };

            try
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, updateUI);
            }
            catch (System.Exception ex)
            {
                m_logger.LogVerbose("Test U/I UpdateNetwork_DataCopied Exception: " + ex.Message, LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
            }
        }
        // To clear DataCopied Values...
        private void Clear_DataCopied()
        {
            // Resets every data-copied label to "0" and the discovery bar to 0 at once, whichever
            // operation has just completed.
            System.Action updateUI = delegate()
            {
                TextBox_PrepareToInstall_DataCopiedValue.Content = "0";
                TextBox_PnP_DataCopiedValue.Content = "0";
                TextBox_Install_DataCopiedValue.Content = "0";

                ProgressBar_NetworkDiscovery.Value = 0;
            };

            try
            {
                // Called from OnInstMgr_CompleteEvent, which may run off the UI thread, so the
                // control writes go through the dispatcher.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, updateUI);
            }
            catch (System.Exception ex)
            {
                m_logger.LogVerbose("Test U/I Clear_DataCopied Exception: " + ex.Message, LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
            }
        }
        //
        // Start Updating the U/I...
        //
        private void StartPrepareToInstallUpdateTimer()
        {
            // Disposes whatever timer an earlier operation left running before the field is
            // overwritten, since no other reference to that timer is kept.
            StopUpdateTimer();
            m_logger.LogVerbose("Timer Started:  PrepareToInstall...", LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
            // The one-argument constructor creates the timer with infinite due time and period, so
            // it does not fire until Change sets them below.
            m_updateTimer = new System.Threading.Timer(new TimerCallback(UpdatePrepareToInstall_DataCopied));
            // The first tick comes after 250 ms and then every 250 ms, about four label refreshes
            // per second until StopUpdateTimer runs.
            m_updateTimer.Change(250, 250);
        }

        // Start Updating the U/I...
        //
        private void StartInstallUpdateTimer()
        {
            StopUpdateTimer();
            m_logger.LogVerbose("Timer Started:  Install...", LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
            m_updateTimer = new System.Threading.Timer(new TimerCallback(UpdateInstall_DataCopied));
            m_updateTimer.Change(250, 250);
        }

        private void StartPnPUpdateTimer()
        {
            StopUpdateTimer();
            // Called from OnInstMgr_CompleteEvent on a PNPCONNECTSTART event rather than from a
            // button.
            m_logger.LogVerbose("Timer Started:  Install...", LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
            m_updateTimer = new System.Threading.Timer(new TimerCallback(UpdatePnP_DataCopied));
            m_updateTimer.Change(250, 250);
        }

        private void StartNetworkUpdateTimer()
        {
            StopUpdateTimer();
            m_logger.LogVerbose("Timer Started:  Install...", LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
            // Same 250 ms schedule as the other timers, driving UpdateNetwork_DataCopied to
            // refresh the discovery bar.
            m_updateTimer = new System.Threading.Timer(new TimerCallback(UpdateNetwork_DataCopied));
            m_updateTimer.Change(250, 250);
        }
        //
        // Stop Updating the U/I...
        //
        private void StopUpdateTimer()
        {
            // Logged on every call, including when no timer has been created yet.
            m_logger.LogVerbose("Timer Stopped...", LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
            // Only the most recently started timer is held in m_updateTimer: starting a timer
            // stops the one before it. No timer may have been started yet.
            if (m_updateTimer != null)
            {
                // After Dispose no further callbacks are scheduled, though one already running can
                // still finish. The field keeps the disposed timer until the next Start method
                // replaces it.
                m_updateTimer.Dispose();
            }
        }


        //
        // UI Updates for Completion Events...
        //
        private void UpdateCompletionEventInfo(CompletionEventData eventData, bool invoked)
        {
            // Runs on the UI thread through Invoke, like the status update. A completion sets the
            // percent text to "100" and the bar to 100 instead of reading the manager.
            System.Action updateUI = delegate()
            {
                TextBox_StatusEvents.Text += eventData.ToString();

                TextBox_NumEvents.Text = m_eventCount.ToString();
                switch (eventData.EventType)
                {
                    case StatusEventType.PREPARE_TO_INSTALL:
                        TextBox_PrepareToInstall_PercentComplete.Text = "100";
                        ProgressBar_PrepareToInstall.Value = 100;
                        // Re-enables the button that was disabled when the operation began. PnP
                        // start, PnP disconnect and network discovery completions have no case
                        // here, so they re-enable nothing.
                        Button_PrepareToInstall.IsEnabled = true;
                        break;
                    case StatusEventType.PNPCONNECTCOMPLETE:
                        TextBox_PnP_PercentComplete.Text = "100";
                        ProgressBar_PnP.Value = 100;
                        Button_ListenForPnPEvents.IsEnabled = true;
                        Button_StopListeningForPnPEvents.IsEnabled = true;
                        break;
                    case StatusEventType.INSTALL:
                        TextBox_Install_PercentComplete.Text = "100";
                        ProgressBar_Install.Value = 100;
                        Button_Install.IsEnabled = true;
                        break;
                    case StatusEventType.UNINSTALL:
                        TextBox_Uninstall_PercentComplete.Text = "100";
                        ProgressBar_Uninstall.Value = 100;
                        Button_Uninstall.IsEnabled = true;
                        break;
                    default:
                        break;
                }
            };


            try
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, updateUI);
            }
            catch (System.Exception ex)
            {
                // As with status updates, any failure here is logged and kept from reaching the
                // code that raised the event.
                m_logger.LogVerbose("Test U/I UpdateCompletionEventInfo Exception: " + ex.Message, LogCat.LOGCAT_UI, LogVerb.LOGVERB_FUNCTION);
            }
        }
    }
}

/*
 * Adds behaviour to a tree of IMalNode objects that runs from the configuration root through buses
 * and CAN connectors down to current probes, with channel nodes whose parent carries the canID and
 * serialNumber parameters. After hardware detection, each probe copies its canID into old_canID.
 * Before hardware init, the configuration first clears status 1 on every probe. It then searches
 * each connector's probe list for two probes with the same CAN ID in the same frame format.
 * Validators return String.Empty to accept a value, or a message from Configuration.Strings to
 * reject it. Channel classes describe one fixed 24-bit signal for CAN database export.
 */
using System;
using System.Collections.Generic;
using IPETRONIK.IPEmotion.Acquisition.MalApi;

namespace dravaro
{
    /// <summary>
    /// Root extension; only PostDetectHardware and PreInitHardware have bodies, and both walk the
    /// same three levels: root children, their children (connectors), then each connector node's
    /// children (probes).
    /// </summary>
    public class CWConfiguration : IMalConfigurationExtensionV2
    {
        IMalNode malNode;
        public void InitAfterUserCreate() {}
        public void InitAfterLoad() {}
        public void CleanupBeforeUserDelete() {}

        public IMalNode MalNode { get { return malNode; } set { malNode = value; } }
        public void PreDetectHardware() {}
        /// <summary>
        /// Forwards the detection event to every probe, so each one records its current canID as
        /// old_canID once detection has finished.
        /// </summary>
        public void PostDetectHardware() 
        {
            // Loop through all databuses
            foreach (IMalNode databus in MalNode.ChildMalNodeList)
            {
                // Loop through all canconnectors
                List<IMalNode> canConnectors = databus.ChildMalNodeList;
                // Expects every node at this level to carry a CWCanConnector extension and every
                // node below it a CWCurrentProbe; the results of the `as` casts are used without a
                // null check.
                for (int canIndex = 0; canIndex < canConnectors.Count; canIndex++)
                {
                    CWCanConnector canConnector = canConnectors[canIndex].Extension as CWCanConnector;

                    //loop through all currentprobes
                    List<IMalNode> currentProbes = canConnector.MalNode.ChildMalNodeList;
                    for (int currentProbeIndex = 0; currentProbeIndex < currentProbes.Count; currentProbeIndex++)
                    {
                        CWCurrentProbe currentProbe = currentProbes[currentProbeIndex].Extension as CWCurrentProbe;
                        currentProbe.PostDetectHardware();
                    }

                }
            }
        }
        /// <summary>
        /// Runs two passes over the same tree. The first clears status 1 on every probe. The second
        /// reports duplicate CAN IDs with status 1, first among standard-format probes and then
        /// among extended-format ones. A probe is only compared with the probes after it in the
        /// same connector's child list, so probes under different connectors are never compared
        /// with each other.
        /// </summary>
        public void PreInitHardware() 
        {
            bool foundError = false;
            bool isExpanded = false;
            bool isNormal = false;

            // Shared by the standard and extended scans and overwritten each time a probe of the
            // scanned format is read, so it holds the ID of the probe currently being compared.
            uint foundCANId = 0;

            List<IMalNode> mbusList = MalNode.ChildMalNodeList;

            // Clearing runs as its own complete pass before any check. A flag left from an earlier
            // run disappears, and a flag set during this run cannot be wiped by a later clear.
            foreach (IMalNode mbus in mbusList)
            {
                // Loop through all canconnectors
                List<IMalNode> canConnectors = mbus.ChildMalNodeList;
                for (int canIndex = 0; canIndex < canConnectors.Count; canIndex++)
                {
                    CWCanConnector canConnector = canConnectors[canIndex].Extension as CWCanConnector;
                    //Clear sensor errors
                    List<IMalNode> currentProbes = canConnector.MalNode.ChildMalNodeList;
                    for (int currentProbeIndex = 0; currentProbeIndex < currentProbes.Count; currentProbeIndex++)
                    {
                        CWCurrentProbe currentProbe = currentProbes[currentProbeIndex].Extension as CWCurrentProbe;
                        // Uses the same status code 1 that AddStatusError sets below, so only the
                        // duplicate-ID flag is reset here.
                        currentProbe.MalNode.RemoveStatus(1);
                    }
                }
            }

            foreach (IMalNode mbus in mbusList)
            {
                // Loop through all canconnectors
                List<IMalNode> canConnectors = mbus.ChildMalNodeList;
                // foundError is reset per bus, so a duplicate on one bus never stops the check of
                // the next.
                foundError = false;
                for (int canIndex = 0; canIndex < canConnectors.Count; canIndex++)
                {
                    CWCanConnector canConnector = canConnectors[canIndex].Extension as CWCanConnector;

                    //loop through all currentprobes
                    List<IMalNode> currentProbes = canConnector.MalNode.ChildMalNodeList;
                    // Example: probes A (standard, 0x100), B (extended, 0x100) and C (standard,
                    // 0x100). A sets foundCANId to 0x100. The inner loop skips B because of its
                    // format and flags C. Equal IDs in different formats are not treated as
                    // duplicates here.
                    for (int currentProbeIndex = 0; currentProbeIndex < currentProbes.Count; currentProbeIndex++)
                    {
                        isNormal = false;
                        CWCurrentProbe currentProbe = currentProbes[currentProbeIndex].Extension as CWCurrentProbe;
                        // Unboxing cast: expandedCAN must be stored as a bool and canID as a uint,
                        // or the cast throws InvalidCastException.
                        if ((bool)currentProbe.MalNode.GetParameter("expandedCAN") == false)
                        {
                            foundCANId = (uint)currentProbe.MalNode.GetParameter("canID");
                            isNormal = true;
                        }

                        if (isNormal)
                        {
                            // Starts at the next index, so each pair is checked once and the error
                            // lands on the later probe of the pair, never the first.
                            for (int currentProbe2Index = currentProbeIndex + 1; currentProbe2Index < currentProbes.Count; currentProbe2Index++)
                            {
                                currentProbe = currentProbes[currentProbe2Index].Extension as CWCurrentProbe;
                                if ((bool)currentProbe.MalNode.GetParameter("expandedCAN") == false)
                                {
                                    if (foundCANId == (uint)currentProbe.MalNode.GetParameter("canID"))
                                    {
                                        // The ID is shown in uppercase hex without leading zeros,
                                        // for example 291 becomes "0x123" after the message text.
                                        currentProbe.MalNode.AddStatusError(1, Configuration.Strings.MultipleCanID + " 0x" + foundCANId.ToString("X"));
                                        foundError = true;
                                        // Stops at the first duplicate found. Only one duplicate
                                        // per bus and CAN ID format is reported per run.
                                        break;
                                    }
                                }
                            }
                            // Leaves the probe loop; the check after the connector loop then
                            // leaves that loop too, ending the standard scan for this bus.
                            if (foundError)
                                break;
                        }
                    }
                    if (foundError)
                        break;
                }
                // A standard-format duplicate on this bus does not skip the extended-format check
                // of the same bus or the buses after it.
                foundError = false;

                // Mirrors the standard scan with expandedCAN == true, re-reading every probe of
                // each connector from index 0.
                for (int canIndex = 0; canIndex < canConnectors.Count; canIndex++)
                {
                    isExpanded = false;
                    CWCanConnector canConnector = canConnectors[canIndex].Extension as CWCanConnector;
                    //loop through all currentprobes
                    List<IMalNode> currentProbes = canConnector.MalNode.ChildMalNodeList;
                    for (int currentProbeIndex = 0; currentProbeIndex < currentProbes.Count; currentProbeIndex++)
                    {
                        CWCurrentProbe currentProbe = currentProbes[currentProbeIndex].Extension as CWCurrentProbe;
                        if ((bool)currentProbe.MalNode.GetParameter("expandedCAN") == true)
                        {
                            foundCANId = (uint)currentProbe.MalNode.GetParameter("canID");
                            isExpanded = true;
                            
                        }

                        if (isExpanded)
                        {
                            for (int currentProbe2Index = currentProbeIndex + 1; currentProbe2Index < currentProbes.Count; currentProbe2Index++)
                            {
                                currentProbe = currentProbes[currentProbe2Index].Extension as CWCurrentProbe;
                                if ((bool)currentProbe.MalNode.GetParameter("expandedCAN") == true)
                                {
                                    if (foundCANId == (uint)currentProbe.MalNode.GetParameter("canID"))
                                    {
                                        currentProbe.MalNode.AddStatusError(1, Configuration.Strings.MultipleCanID + " 0x" + foundCANId.ToString("X"));
                                        foundError = true;
                                        break;
                                    }
                                }
                            }
                            if (foundError)
                                break;
                        }
                    }
                    if (foundError)
                        break;
                }
            }
        }
        
        public void PostInitHardware() {}
        public void PreResetHardware() {}
        public void PostResetHardware() {}
        public void PreSyncHardware() {}
        public void PostSyncHardware() {}
        public void PreExitConfiguration() {}
        public void PostExitConfiguration() {}
        public void PreStartAcquisition() {}
        public void PostStartAcquisition() {}
        public void PreStopAcquisition() {}
        public void PostStopAcquisition() {}
    }

    /// <summary>
    /// Carries no logic of its own; the configuration uses its MalNode only to reach the probe
    /// nodes below it.
    /// </summary>
    public class CWCanConnector : IMalNodeExtension
    {
        IMalNode malNode;

        public void InitAfterUserCreate() { }

        public void InitAfterLoad() { }

        public void CleanupBeforeUserDelete() { }

        public IMalNode MalNode { get { return malNode; } set { malNode = value; } }
    }
    
    /// <summary>
    /// Probe extension. Its validators compare the incoming value with the node's stored parameter,
    /// and its two command methods send a one-byte payload to the hardware through the node.
    /// </summary>
    public class CWCurrentProbe : IMalNodeExtension
    {
        IMalNode malNode;

        public virtual void InitAfterUserCreate() {}

        public virtual void InitAfterLoad() {}

        public virtual void CleanupBeforeUserDelete() {}

        public IMalNode MalNode { get { return malNode; } set { malNode = value; } }

        /// <summary>
        /// Only string values are checked; a value of any other type falls through and is accepted.
        /// newValue must not be null, because GetType is called on it.
        /// </summary>
        public string NameValidation(object newValue)
        {
            Type type = newValue.GetType();
            string nameString = "";
            
            if (type.Equals(nameString.GetType()))
            {
                nameString = ((string)newValue);
                // The pattern needs at least two characters: a letter or underscore first, then
                // one or more letters, digits or underscores. "a1" and "_x" pass, while "a" and
                // "1a" fail.
                bool nameIsValid = System.Text.RegularExpressions.Regex.IsMatch(nameString, "^[a-zA-Z_][a-zA-Z0-9_]+$");
                bool formatIsCorrect = true;

                // Combined with the pattern, an accepted name has 2 to 32 characters; 33
                // characters are rejected.
                if (nameString.Length > 32)
                    formatIsCorrect = false;

                if ((!nameIsValid) || (!formatIsCorrect))
                    return Configuration.Strings.InvalidString;
            }

            return String.Empty;
        }

        /// <summary>
        /// Checks a new expandedCAN value against the stored canID. On acceptance of a changed
        /// value, it saves the previous format in old_expandedCAN.
        /// </summary>
        public string ExpandedValidation(object newExpandedCAN)
        {
            object oldExpandedCAN_o = MalNode.GetParameter("expandedCAN");
            
            // Returns before anything is written when the value is unchanged, so old_expandedCAN
            // keeps whatever it held before.
            if (newExpandedCAN.Equals(oldExpandedCAN_o))
                return String.Empty;

            Type type = newExpandedCAN.GetType();
            bool newIsExpanded = false;

            if (type.Equals(newIsExpanded.GetType()))
            {
                newIsExpanded = ((bool)newExpandedCAN);

                object setting_o = MalNode.GetParameter("canID");
                UInt32 CanID = 0;

                type = setting_o.GetType();

                if (type.Equals(CanID.GetType()))
                {
                    CanID = (UInt32)setting_o;
                }
                else
                {
                    return Configuration.Strings.InvalidCanID;
                }

                // Switching to standard format is refused while the stored ID does not fit in 11
                // bits. For example, canID 2048 (0x800) returns CanIdTooHigh, while 2047 (0x7FF)
                // is allowed.
                if ((newIsExpanded == false) && (CanID > 2047))
                {
                    return Configuration.Strings.CanIdTooHigh;
                }

                // Written only after every check has passed, so a rejected change leaves
                // old_expandedCAN untouched.
                MalNode.SetParameter("old_expandedCAN", oldExpandedCAN_o);
                return String.Empty;
            }
            else
            {
                return Configuration.Strings.InvalidExpandedCan;
            }
        }

        /// <summary>
        /// Validates a new canID against the format that is stored now. Unlike ExpandedValidation,
        /// it saves no previous value; old_canID is set only in PostDetectHardware.
        /// </summary>
        public string CanIDValidation(object newCanID)
        {
            object oldCanID_o = MalNode.GetParameter("canID");

            if (newCanID.Equals(oldCanID_o))
                return String.Empty;

            Type type = newCanID.GetType();
            UInt32 CanID = 0;

            if (type.Equals(CanID.GetType()))
            {
                CanID = ((UInt32)newCanID);

                object setting_o = MalNode.GetParameter("expandedCAN");
                type = setting_o.GetType();
                bool expandedCAN = false;

                if (type.Equals(expandedCAN.GetType()))
                {
                    expandedCAN = (bool)setting_o;
                }
                else
                {
                    return Configuration.Strings.InvalidExpandedCan;
                }

                
                // Extended IDs may use 29 bits (up to 0x1FFFFFFF) and standard IDs 11 bits (up to
                // 2047). For example, 0x800 passes with expandedCAN true and fails with it false.
                if (expandedCAN)
                {
                    if (CanID > 0x1FFFFFFF)
                    {
                        return Configuration.Strings.InvalidCanID;
                    }
                }
                else
                {
                    if (CanID > 2047)
                    {
                        return Configuration.Strings.InvalidCanID;
                    }
                }

                //reserved ids
                if ((CanID == 0x7EE) || (CanID == 0x7E1))
                {
                    // The two reserved values are rejected in both formats, after the range check,
                    // so an out-of-range ID reports InvalidCanID rather than ReservedCanID.
                    return Configuration.Strings.ReservedCanID;
                }


                return String.Empty;
            }
            else
            {
                return Configuration.Strings.InvalidCanID;
            }

        }

        /// <summary>
        /// Sends command 0 with a single zero byte; fktDeativateOffset differs only in sending
        /// command 1. Both return String.Empty whatever the node does.
        /// </summary>
        public string fktActivateOffset(IMalNode[] nodes)
        {
            byte[] payload = new byte[] { 0 };
            MalNode.ExecuteCommand(0, 0, payload);
            return String.Empty;
        }

        public string fktDeativateOffset(IMalNode[] nodes)
        {
            byte[] payload = new byte[] { 0 };
            MalNode.ExecuteCommand(1, 0, payload);
            return String.Empty;
        }

        /// <summary>
        /// Copies the detected canID unchanged into old_canID; called from
        /// CWConfiguration.PostDetectHardware.
        /// </summary>
        public void PostDetectHardware()
        {
            object setting_o = MalNode.GetParameter("canID");
            MalNode.SetParameter("old_canID", setting_o);
        }
    }

    /// <summary>
    /// The four probe variants add nothing and inherit all behaviour of CWCurrentProbe.
    /// </summary>
    public class CW401_10 : CWCurrentProbe { }
    public class CW401_150 : CWCurrentProbe { }
    public class CW401_30 : CWCurrentProbe { }
    public class CW401_50 : CWCurrentProbe { }

    /// <summary>
    /// CallFunction returns String.Empty for every function name, and MalDescription is only
    /// stored.
    /// </summary>
    public class CWOptions : IMalOptionExtension
    {
        public string CallFunction(string functionName)
        {
            return String.Empty;
        }

        public IMalDescription MalDescription { get; set; }
    }

    /// <summary>
    /// Channel extension that describes its signal for CAN database export. Message name and ID
    /// come from the parent node, and the bit layout is constant. CWCurrent_150, _30 and _50 are
    /// identical apart from the class name.
    /// </summary>
    public class CWCurrent_10 : IMalNodeExtension, IMalCanDbExportExtension
    {
        private IMalNode malNode;
        #region IMalNodeExtension Members

        public void InitAfterUserCreate() { }

        public void InitAfterLoad() { }

        public void CleanupBeforeUserDelete() { }

        public IMalNode MalNode
        {
            get { return malNode; }
            set { malNode = value; }
        }

        #endregion

        public string NameValidation(object newValue)
        {
            Type type = newValue.GetType();
            string nameString = "";

            if (type.Equals(nameString.GetType()))
            {
                nameString = ((string)newValue);
                bool nameIsValid = System.Text.RegularExpressions.Regex.IsMatch(nameString, "^[a-zA-Z_][a-zA-Z0-9_]+$");
                bool formatIsCorrect = true;

                if (nameString.Length > 32)
                    formatIsCorrect = false;

                if ((!nameIsValid) || (!formatIsCorrect))
                    return Configuration.Strings.InvalidString;
            }

            return String.Empty;
        }

        #region IMalCanDbExportExtension Members

        /// <summary>
        /// Joins the parent's name and its serialNumber parameter with an underscore, so every
        /// channel under the same parent reports the same message name.
        /// </summary>
        public string MessageName
        {
            get
            {
                return MalNode.ParentMalNode.Name + "_" + MalNode.ParentMalNode.GetParameter("serialNumber");
            }
        }

        public ushort MessageDlc
        {
            get
            {
                // The 24-bit signal starting at bit 16 covers bits 16 to 39 (the last bit of
                // byte 4), so the message holds 5 bytes.
                return 5;
            }
        }

        public uint CanId
        {
            get
            {
                // Reads the parent's canID through the field rather than the property, with the
                // same result; the boxed value must be a uint for the cast to succeed.
                return (uint)malNode.ParentMalNode.GetParameter("canID");
            }
        }

        /// <summary>
        /// With Intel (little-endian) byte order, the 24 bits starting at bit 16 occupy bytes 2, 3
        /// and 4 of the payload.
        /// </summary>
        public int StartBit
        {
            get { return 16; }
        }

        public int BitCount
        {
            get { return 24; }
        }

        public IPETRONIK.Shared.Types.ByteOrder ByteOrder
        {
            get { return IPETRONIK.Shared.Types.ByteOrder.Intel; }
        }

        /// <summary>
        /// Null together with MultiplexerType.None marks the signal as not multiplexed.
        /// </summary>
        public ulong? MultiplexValue
        {
            get { return null; }
        }

        public IPETRONIK.Shared.Types.MultiplexerType MultiplexerType
        {
            get { return IPETRONIK.Shared.Types.MultiplexerType.None; }
        }

        #endregion
    }

    /// <summary>
    /// Same export layout as CWCurrent_10: parent name plus serial number, the parent's canID, 5
    /// bytes, and 24 Intel bits from bit 16.
    /// </summary>
    public class CWCurrent_150 : IMalNodeExtension, IMalCanDbExportExtension
    {
        private IMalNode malNode;
        #region IMalNodeExtension Members

        public void InitAfterUserCreate() { }

        public void InitAfterLoad() { }

        public void CleanupBeforeUserDelete() { }

        public IMalNode MalNode
        {
            get { return malNode; }
            set { malNode = value; }
        }

        #endregion

        public string NameValidation(object newValue)
        {
            Type type = newValue.GetType();
            string nameString = "";

            if (type.Equals(nameString.GetType()))
            {
                nameString = ((string)newValue);
                bool nameIsValid = System.Text.RegularExpressions.Regex.IsMatch(nameString, "^[a-zA-Z_][a-zA-Z0-9_]+$");
                bool formatIsCorrect = true;

                if (nameString.Length > 32)
                    formatIsCorrect = false;

                if ((!nameIsValid) || (!formatIsCorrect))
                    return Configuration.Strings.InvalidString;
            }

            return String.Empty;
        }

        #region IMalCanDbExportExtension Members

        public string MessageName
        {
            get
            {
                return MalNode.ParentMalNode.Name + "_" + MalNode.ParentMalNode.GetParameter("serialNumber");
            }
        }

        public ushort MessageDlc
        {
            get
            {
                return 5;
            }
        }

        public uint CanId
        {
            get
            {
                return (uint)malNode.ParentMalNode.GetParameter("canID");
            }
        }

        public int StartBit
        {
            get { return 16; }
        }

        public int BitCount
        {
            get { return 24; }
        }

        public IPETRONIK.Shared.Types.ByteOrder ByteOrder
        {
            get { return IPETRONIK.Shared.Types.ByteOrder.Intel; }
        }

        public ulong? MultiplexValue
        {
            get { return null; }
        }

        public IPETRONIK.Shared.Types.MultiplexerType MultiplexerType
        {
            get { return IPETRONIK.Shared.Types.MultiplexerType.None; }
        }

        #endregion
    }

    /// <summary>
    /// Same members and fixed layout as CWCurrent_10.
    /// </summary>
    public class CWCurrent_30 : IMalNodeExtension, IMalCanDbExportExtension
    {
        private IMalNode malNode;
        #region IMalNodeExtension Members

        public void InitAfterUserCreate() { }

        public void InitAfterLoad() { }

        public void CleanupBeforeUserDelete() { }

        public IMalNode MalNode
        {
            get { return malNode; }
            set { malNode = value; }
        }

        #endregion

        public string NameValidation(object newValue)
        {
            Type type = newValue.GetType();
            string nameString = "";

            if (type.Equals(nameString.GetType()))
            {
                nameString = ((string)newValue);
                bool nameIsValid = System.Text.RegularExpressions.Regex.IsMatch(nameString, "^[a-zA-Z_][a-zA-Z0-9_]+$");
                bool formatIsCorrect = true;

                if (nameString.Length > 32)
                    formatIsCorrect = false;

                if ((!nameIsValid) || (!formatIsCorrect))
                    return Configuration.Strings.InvalidString;
            }

            return String.Empty;
        }

        #region IMalCanDbExportExtension Members

        public string MessageName
        {
            get
            {
                return MalNode.ParentMalNode.Name + "_" + MalNode.ParentMalNode.GetParameter("serialNumber");
            }
        }

        public ushort MessageDlc
        {
            get
            {
                return 5;
            }
        }

        public uint CanId
        {
            get
            {
                return (uint)malNode.ParentMalNode.GetParameter("canID");
            }
        }

        public int StartBit
        {
            get { return 16; }
        }

        public int BitCount
        {
            get { return 24; }
        }

        public IPETRONIK.Shared.Types.ByteOrder ByteOrder
        {
            get { return IPETRONIK.Shared.Types.ByteOrder.Intel; }
        }

        public ulong? MultiplexValue
        {
            get { return null; }
        }

        public IPETRONIK.Shared.Types.MultiplexerType MultiplexerType
        {
            get { return IPETRONIK.Shared.Types.MultiplexerType.None; }
        }

        #endregion
    }

    /// <summary>
    /// Same members and fixed layout as CWCurrent_10.
    /// </summary>
    public class CWCurrent_50 : IMalNodeExtension, IMalCanDbExportExtension
    {
        private IMalNode malNode;
        #region IMalNodeExtension Members

        public void InitAfterUserCreate() { }

        public void InitAfterLoad() { }

        public void CleanupBeforeUserDelete() { }

        public IMalNode MalNode
        {
            get { return malNode; }
            set { malNode = value; }
        }

        #endregion

        public string NameValidation(object newValue)
        {
            Type type = newValue.GetType();
            string nameString = "";

            if (type.Equals(nameString.GetType()))
            {
                nameString = ((string)newValue);
                bool nameIsValid = System.Text.RegularExpressions.Regex.IsMatch(nameString, "^[a-zA-Z_][a-zA-Z0-9_]+$");
                bool formatIsCorrect = true;

                if (nameString.Length > 32)
                    formatIsCorrect = false;

                if ((!nameIsValid) || (!formatIsCorrect))
                    return Configuration.Strings.InvalidString;
            }

            return String.Empty;
        }

        #region IMalCanDbExportExtension Members

        public string MessageName
        {
            get
            {
                return MalNode.ParentMalNode.Name + "_" + MalNode.ParentMalNode.GetParameter("serialNumber");
            }
        }

        public ushort MessageDlc
        {
            get
            {
                return 5;
            }
        }

        public uint CanId
        {
            get
            {
                return (uint)malNode.ParentMalNode.GetParameter("canID");
            }
        }

        public int StartBit
        {
            get { return 16; }
        }

        public int BitCount
        {
            get { return 24; }
        }

        public IPETRONIK.Shared.Types.ByteOrder ByteOrder
        {
            get { return IPETRONIK.Shared.Types.ByteOrder.Intel; }
        }

        public ulong? MultiplexValue
        {
            get { return null; }
        }

        public IPETRONIK.Shared.Types.MultiplexerType MultiplexerType
        {
            get { return IPETRONIK.Shared.Types.MultiplexerType.None; }
        }

        #endregion
    }

    /// <summary>
    /// Extension that holds two baud parameters; each validator keeps the previous value when a
    /// change is accepted.
    /// </summary>
    public class CWSystem : IMalNodeExtension
    {
        IMalNode malNode;
        #region IMalNodeExtension Members

        public void InitAfterUserCreate() { }

        public void InitAfterLoad() { }

        public void CleanupBeforeUserDelete() { }

        /// <summary>
        /// Only the type is checked: any uint is accepted, with no range or list of allowed rates.
        /// A changed value stores the current baud in oldBaud first; an unchanged value writes
        /// nothing.
        /// </summary>
        public string BaudValidation(object newBaud)
        {
            object setting_o = MalNode.GetParameter("baud");

            if (newBaud.Equals(setting_o))
                return String.Empty;

            Type type = newBaud.GetType();
            UInt32 baud = 0;

            if (type.Equals(baud.GetType()))
            {
                MalNode.SetParameter("oldBaud", setting_o);
                return String.Empty;
            }
            else
            {
                return Configuration.Strings.InvalidBaudRate;
            }
        }

        /// <summary>
        /// Works like BaudValidation on deviceBaud, saving the previous value in oldDeviceBaud.
        /// </summary>
        public string DeviceBaudValidation(object newDeviceBaud)
        {
            object setting_o = MalNode.GetParameter("deviceBaud");

            if (newDeviceBaud.Equals(setting_o))
                return String.Empty;

            Type type = newDeviceBaud.GetType();
            UInt32 baud = 0;

            if (type.Equals(baud.GetType()))
            {
                MalNode.SetParameter("oldDeviceBaud", setting_o);
                return String.Empty;
            }
            else
            {
                return Configuration.Strings.InvalidBaudRate;
            }
        }

        public IMalNode MalNode
        {
            get { return malNode; }
            set { malNode = value; }
        }

        #endregion

        /// <summary>
        /// Accepts every value, unlike the probe and channel versions, which check the name pattern
        /// and length.
        /// </summary>
        public string NameValidation(object newValue)
        {
            return String.Empty;
        }

    }

}

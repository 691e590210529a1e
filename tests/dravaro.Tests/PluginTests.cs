/*
 * Builds small node trees the way the host does, using the stub HostNode and the plug-in's
 * extensions. It then drives hardware hooks, validators found by reflection, offset functions and
 * CAN database export. Results are checked through the parameters, status errors and recorded
 * commands left on the nodes. xUnit creates a new PluginTests instance for each test, so every
 * test starts from a fresh configuration and system pair. Connectors hang under that system, and
 * probes hang under connectors.
 */
using System;
using IPETRONIK.IPEmotion.Acquisition.MalApi;
using IPETRONIK.Shared.Types;
using Xunit;

namespace dravaro.Tests
{
    /// <summary>
    /// Each test joins the plug-in's classes in a node tree as the host does:
    /// configuration, system, connector, probe, channel.
    /// </summary>
    public class PluginTests
    {
        /// <summary>
        /// Root of the tree with no parent; the system, and through it every connector and probe,
        /// hangs below it.
        /// </summary>
        private readonly HostNode configuration = new HostNode("Configuration", new CWConfiguration(), null);
        private readonly HostNode system;

        public PluginTests()
        {
            system = new HostNode("System", new CWSystem(), configuration);
            // Rates are stored as uint because
            // BaudValidation_SavesTheOldRateOnAChangeAndRefusesOtherTypes expects exactly these
            // values to come back as the saved old rates.
            system.SetParameter("baud", 500000u);
            system.SetParameter("deviceBaud", 250000u);
        }

        private HostNode Connector(string name)
        {
            // The HostNode constructor adds the new node to the system's child list, so every call
            // yields one more sibling connector.
            return new HostNode(name, new CWCanConnector(), system);
        }

        private static HostNode Probe(HostNode connector, string name, uint canID, bool expandedCAN)
        {
            HostNode probe = new HostNode(name, new CW401_10(), connector);
            probe.SetParameter("canID", canID);
            probe.SetParameter("expandedCAN", expandedCAN);
            // The serial number 1234 is what CanDbExport_DescribesTheChannelFromItsProbe expects
            // at the end of the message name "Probe1_1234".
            probe.SetParameter("serialNumber", 1234u);
            return probe;
        }

        private static string Validate(IMalNodeExtension extension, string validator, object value)
        {
            // The value is passed as a plain object, so a test can hand a validator a wrong type
            // such as a string. Across these tests an empty string means the value was accepted.
            return (string)extension.GetType().GetMethod(validator).Invoke(extension, new[] { value });
        }

        [Fact]
        public void PostDetectHardware_StoresEachProbesCanIdAsOldCanId()
        {
            // The two probes sit on different connectors, one in standard and one in extended
            // format, so a single PostDetectHardware call on the root must reach both.
            HostNode first = Probe(Connector("Can1"), "Probe1", 0x100, false);
            HostNode second = Probe(Connector("Can2"), "Probe2", 0x1ABCDEF, true);

            ((CWConfiguration)configuration.Extension).PostDetectHardware();

            Assert.Equal(0x100u, first.GetParameter("old_canID"));
            Assert.Equal(0x1ABCDEFu, second.GetParameter("old_canID"));
        }

        /// <summary>
        /// Both probes use ID 0x123. If both are standard or both are extended, the second is
        /// flagged; with mixed formats neither is.
        /// </summary>
        [Theory]
        [InlineData(false, false, true)]
        [InlineData(true, true, true)]
        [InlineData(false, true, false)]
        public void PreInitHardware_FlagsTheLaterOfTwoProbesSharingAnIdInOneFormat(bool firstExpanded, bool secondExpanded, bool flagged)
        {
            HostNode connector = Connector("Can1");
            HostNode first = Probe(connector, "Probe1", 0x123, firstExpanded);
            HostNode second = Probe(connector, "Probe2", 0x123, secondExpanded);
            // A stale error with code 1 is planted here, and Assert.Empty below expects
            // PreInitHardware to clear it.
            first.AddStatusError(1, "left from an earlier run");

            ((CWConfiguration)configuration.Extension).PreInitHardware();

            Assert.Empty(first.StatusErrors);
            if (flagged)
                Assert.Equal("Multiple CAN ID 0x123", second.StatusErrors[1]);
            else
                Assert.Empty(second.StatusErrors);
        }

        /// <summary>
        /// Standard format accepts 0x200 and refuses 2048 (0x800). Extended accepts 0x1FFFFFFF, the
        /// largest 29-bit value, and refuses 0x20000000. 0x7E1 and 0x7EE are refused as reserved,
        /// and a string is refused as invalid.
        /// </summary>
        [Theory]
        [InlineData(false, 0x200u, "")]
        [InlineData(false, 2048u, "Invalid CAN ID")]
        [InlineData(true, 0x1FFFFFFFu, "")]
        [InlineData(true, 0x20000000u, "Invalid CAN ID")]
        [InlineData(false, 0x7E1u, "Reserved CAN ID")]
        [InlineData(true, 0x7EEu, "Reserved CAN ID")]
        [InlineData(false, "0x7E1x", "Invalid CAN ID")]
        public void CanIDValidation_ChecksRangeReservedIdsAndType(bool expandedCAN, object canID, string expected)
        {
            HostNode probe = Probe(Connector("Can1"), "Probe1", 0x100, expandedCAN);

            Assert.Equal(expected, Validate(probe.Extension, "CanIDValidation", canID));
        }

        [Fact]
        public void ExpandedValidation_RefusesStandardFormatForHighIdsAndSavesTheOldFormat()
        {
            // With ID 2048 in extended format, switching to standard is refused and
            // old_expandedCAN stays unset. A string value is refused outright.
            HostNode probe = Probe(Connector("Can1"), "Probe1", 2048, true);
            CWCurrentProbe extension = (CWCurrentProbe)probe.Extension;

            Assert.Equal("CAN ID too high for standard format", extension.ExpandedValidation(false));
            Assert.Null(probe.GetParameter("old_expandedCAN"));
            Assert.Equal("Invalid value for extended CAN", extension.ExpandedValidation("false"));

            // After lowering the ID to 2047, the switch is accepted and the previous format, true,
            // is saved as old_expandedCAN.
            probe.SetParameter("canID", 2047u);
            Assert.Equal(String.Empty, extension.ExpandedValidation(false));
            Assert.Equal(true, probe.GetParameter("old_expandedCAN"));
        }

        [Theory]
        [InlineData(typeof(CW401_10))]
        [InlineData(typeof(CWCurrent_10))]
        [InlineData(typeof(CWCurrent_30))]
        [InlineData(typeof(CWCurrent_50))]
        [InlineData(typeof(CWCurrent_150))]
        public void NameValidation_AcceptsTwoTo32CharactersStartingWithALetter(Type type)
        {
            HostNode probe = Probe(Connector("Can1"), "Probe1", 0x100, false);
            IMalNodeExtension extension = (IMalNodeExtension)Activator.CreateInstance(type);
            // Attaching the extension under a probe lets channel types look up their probe as they
            // would in a real tree.
            new HostNode("Node", extension, probe);

            // "Probe_2" passes with seven characters and a leading letter. "a" is too short, 33
            // characters is too long, and "2Probe" starts with a digit.
            Assert.Equal(String.Empty, Validate(extension, "NameValidation", "Probe_2"));
            Assert.Equal("Invalid name", Validate(extension, "NameValidation", "a"));
            Assert.Equal("Invalid name", Validate(extension, "NameValidation", new string('a', 33)));
            Assert.Equal("Invalid name", Validate(extension, "NameValidation", "2Probe"));
        }

        [Theory]
        [InlineData("BaudValidation", "baud", "oldBaud", 500000u)]
        [InlineData("DeviceBaudValidation", "deviceBaud", "oldDeviceBaud", 250000u)]
        public void BaudValidation_SavesTheOldRateOnAChangeAndRefusesOtherTypes(string validator, string parameter, string oldParameter, uint oldRate)
        {
            // A string rate is refused, and the old-value parameter must stay unset.
            Assert.Equal("Invalid baud rate", Validate(system.Extension, validator, "1000000"));
            Assert.Null(system.GetParameter(oldParameter));

            Assert.Equal(String.Empty, Validate(system.Extension, validator, 1000000u));
            Assert.Equal(oldRate, system.GetParameter(oldParameter));
            // The validator saves the old rate but is expected to leave the parameter itself
            // unchanged.
            Assert.Equal(oldRate, system.GetParameter(parameter));
        }

        [Fact]
        public void OffsetFunctions_SendCommandsZeroAndOneToTheProbe()
        {
            HostNode probe = Probe(Connector("Can1"), "Probe1", 0x100, false);
            CWCurrentProbe extension = (CWCurrentProbe)probe.Extension;

            extension.fktActivateOffset(new IMalNode[] { probe });
            extension.fktDeativateOffset(new IMalNode[] { probe });

            // Commands are recorded in call order: activate sends command 0 and deactivate sends
            // command 1, both with argument 0 and a one-byte zero payload.
            Assert.Equal(Tuple.Create(0, 0), Tuple.Create(probe.Commands[0].Item1, probe.Commands[0].Item2));
            Assert.Equal(Tuple.Create(1, 0), Tuple.Create(probe.Commands[1].Item1, probe.Commands[1].Item2));
            Assert.All(probe.Commands, command => Assert.Equal(new byte[] { 0 }, command.Item3));
        }

        [Theory]
        [InlineData(typeof(CWCurrent_10))]
        [InlineData(typeof(CWCurrent_30))]
        [InlineData(typeof(CWCurrent_50))]
        [InlineData(typeof(CWCurrent_150))]
        public void CanDbExport_DescribesTheChannelFromItsProbe(Type type)
        {
            HostNode probe = Probe(Connector("Can1"), "Probe1", 0x123, false);
            IMalCanDbExportExtension channel = (IMalCanDbExportExtension)Activator.CreateInstance(type);
            new HostNode("Current", (IMalNodeExtension)channel, probe);

            // The expected values show the 24-bit value at bit 16 filling bytes 2 to 4 of the
            // 5-byte message, with ID and name taken from the parent probe.
            Assert.Equal("Probe1_1234", channel.MessageName);
            Assert.Equal(0x123u, channel.CanId);
            Assert.Equal((ushort)5, channel.MessageDlc);
            Assert.Equal(16, channel.StartBit);
            Assert.Equal(24, channel.BitCount);
            Assert.Equal(ByteOrder.Intel, channel.ByteOrder);
            Assert.Null(channel.MultiplexValue);
            Assert.Equal(MultiplexerType.None, channel.MultiplexerType);
        }
    }
}

/*
 * Each test drives the plug-in the way the example host does: the constructor initializes a fresh
 * Configuration on its own node layer, then the test attaches or detaches nodes and checks the
 * parameters the configuration puts on them. Describe turns a node into text with one line per
 * parameter, ungrouped parameters first and then each group's, so a whole parameter set can be
 * compared with Defaults in one assertion. The tests cover four things: parameters are only added
 * before Finalize, the default set, SendBehaviour following the database node, and what a detached
 * node passes to a later node of the same name.
 */
using System.Linq;
using Vector.CANoe.NodeLayer;
using Vector.CANoe.NodeLayer.Configuration;
using Vector.CANoe.NodeLayer.Configuration.Parameter;
using Vector.COMdbLib;
using Xunit;

namespace CANoeILNL_AUTOSAR_Eth.config.Tests
{
    /// <summary>
    /// One test a job of ../shared/jobs.md, driving the plug-in as CANoe does
    /// </summary>
    public class ConfigurationTests
    {
        /// <summary>
        /// The expected Describe of a fresh node with no database node. A bare ".." means min and
        /// max are both empty, and a line with no text after the range is a parameter with an empty
        /// info string.
        /// </summary>
        private const string Defaults =
            "SendBehaviour=AccordingToStandardAndCyclic .. Specifies, whether sheduled ethernet frames should be transmitted automatically or if they should be transmitted with a call to EthSendFrame().\n" +
            "CycleTime=0 0..86400000 The value is given in milliseconds.\n" +
            "TCP=Off .. Specifies, whether the TCP connections should be opened before the IL starts, or if they should be opened by a call to EthTCPConnect().\n" +
            "IncrementAliveCounters=True False..True\n" +
            "UpdateCRCsAndLengths=True False..True\n" +
            "MaxUDPMessageLength=1472 64..65519\n" +
            "MaxSDMessageLength=1472 64..65519\n" +
            "SDSettings/Source=Database Database..ILConfiguration\n" +
            "SDSettings/MulticastIp= ..\n" +
            "SDSettings/MulticastIPv6= ..\n" +
            "SDSettings/MulticastPort=30490 0..65535\n" +
            "SDSettings/CyclicOfferDelay=1000 1..2147483647\n" +
            "SDSettings/TTL=300 1..16777216";

        /// <summary>
        /// xUnit builds a new instance for each test, so no test sees another test's nodes or
        /// configuration.
        /// </summary>
        private readonly Application moApplication = new Application();
        private readonly NodeLayer moNodeLayer = new NodeLayer();
        private readonly Configuration moConfiguration = new Configuration();

        public ConfigurationTests()
        {
            moConfiguration.Initialize(moApplication, moNodeLayer);
        }

        private Node Attach(string sName)
        {
            Node oNode = new Node(sName);
            moNodeLayer.Attach(oNode);
            return oNode;
        }

        private static string Describe(Node oNode)
        {
            // Ungrouped parameters come first in collection order, then each group's parameters
            // prefixed "Group/". Lines are joined with "\n", with no trailing newline, to match
            // Defaults.
            return string.Join("\n", oNode.Parameters.Select(o => Describe("", o))
                .Concat(oNode.ParameterGroups.SelectMany(oGroup => oGroup.Parameters.Select(o => Describe(oGroup.Name + "/", o)))));
        }

        private static string Describe(string sPrefix, ParameterBase oParameter)
        {
            // TrimEnd drops the trailing space left by an empty InfoString. Null min and max print
            // as nothing, giving "name=value .." as in Defaults.
            return $"{sPrefix}{oParameter.Name}={oParameter.Value} {oParameter.MinObject}..{oParameter.MaxObject} {oParameter.InfoString}".TrimEnd();
        }

        [Fact]
        public void AttachedNodesGetParametersUntilFinalize()
        {
            Assert.NotEmpty(Attach("A").Parameters);
            // Node B is attached after Finalize, and the test expects it to get no parameters and
            // no groups.
            moConfiguration.Finalize(moApplication, moNodeLayer);
            Node oNode = Attach("B");
            Assert.Empty(oNode.Parameters);
            Assert.Empty(oNode.ParameterGroups);
        }

        [Fact]
        public void NewNodeGetsTheILParameters()
        {
            Node oNode = Attach("A");
            Assert.Equal(Defaults, Describe(oNode));
            // The value is the enum itself, not its name as a string, so a host must parse user
            // text as an enum.
            Assert.IsType<SendBehavior>(oNode.Parameters["SendBehaviour"].Value);
        }

        [Fact]
        public void SendBehaviourFollowsTheDatabaseNode()
        {
            // DBNode is set before the node is attached, so the value is checked at attach time as
            // well as after each later change.
            Node oNode = new Node("A") { DBNode = new DatabaseNode("A") };
            moNodeLayer.Attach(oNode);
            ParameterBase oSendBehaviour = oNode.Parameters["SendBehaviour"];
            Assert.Equal(SendBehavior.AccordingToStandardAndDatabase, oSendBehaviour.Value);
            oNode.DBNode = null;
            Assert.Equal(SendBehavior.AccordingToStandardAndCyclic, oSendBehaviour.Value);
            oNode.DBNode = new DatabaseNode("B");
            Assert.Equal(SendBehavior.AccordingToStandardAndDatabase, oSendBehaviour.Value);
            // The two enum parameters report empty strings, not null, as min and max.
            Assert.All(new[] { oSendBehaviour.MinObject, oSendBehaviour.MaxObject, oNode.Parameters["TCP"].MinObject, oNode.Parameters["TCP"].MaxObject },
                o => Assert.Equal(string.Empty, o));
        }

        [Fact]
        public void NodeAttachedAgainTakesOverItsParameters()
        {
            Node oFormer = Attach("A");
            // One ungrouped enum, one ungrouped integer, one grouped enum and one grouped integer
            // are changed. Both integers stay in their ranges from Defaults: 100 in 64..65519 and
            // 5 in 1..16777216.
            oFormer.Parameters["TCP"].Value = TCPBehaviour.AtILStartAndStop;
            oFormer.Parameters["MaxSDMessageLength"].Value = 100;
            oFormer.ParameterGroups["SDSettings"].Parameters["Source"].Value = SDSettingsSource.ILConfiguration;
            oFormer.ParameterGroups["SDSettings"].Parameters["TTL"].Value = 5;
            moNodeLayer.Detach(oFormer);
            Node oNode = Attach("A");
            // The new "A" shows the same values as the detached one, including the changed group
            // values.
            Assert.Equal(Describe(oFormer), Describe(oNode));
            Assert.Contains("TTL=5", Describe(oNode));
            // On the restored node, SendBehaviour still follows the database node.
            oNode.DBNode = new DatabaseNode("A");
            Assert.Equal(SendBehavior.AccordingToStandardAndDatabase, oNode.Parameters["SendBehaviour"].Value);
            // The test expects defaults for a second "A" attached while the restored one is still
            // attached, and then for "B" and another "A" attached after the restored node is
            // detached.
            Assert.Equal(Defaults, Describe(Attach("A")));
            moNodeLayer.Detach(oNode);
            Assert.Equal(Defaults, Describe(Attach("B")));
            Assert.Equal(Defaults, Describe(Attach("A")));
        }
    }
}

/*
 * Supplies the per-node settings of an interaction layer: once Initialize subscribes to the node
 * layer, each attached node receives send behaviour, cycle time and TCP behaviour parameters, two
 * on/off switches, an SDSettings group and two message length limits. Detaching a node stores it
 * in one shared field. If the very next attach has the same node name, the new node takes over the
 * stored node's parameters instead of fresh ones. Every attach clears that field, and Finalize
 * removes the two handlers Initialize added.
 */
using System;


using Vector.CANoe.NodeLayer;
using Vector.CANoe.NodeLayer.Configuration;
using Vector.CANoe.NodeLayer.Configuration.Parameter;
using Vector.COMdbLib;

namespace CANoeILNL_AUTOSAR_Eth.config
{
    /// <summary>
    /// Within this namespace this enum takes precedence over the imported System.Boolean, so
    /// Boolean.False and Boolean.True further down are its values, used as the choices of the two
    /// on/off parameters.
    /// </summary>
    enum Boolean
    {
        False,
        True
    }

    /// <summary>
    /// Source of the SD settings
    /// </summary>

    enum SDSettingsSource
    {
        /// <summary>
        /// The SD settings are taken from the database
        /// </summary>
        Database,
        /// <summary>
        /// The SD settings can be specified in the ILConfiguration.
        /// </summary>
        ILConfiguration
    }

    /// <summary>
    /// Container for the available automatic sending settings
    /// </summary>
    enum SendBehavior
    {
        AccordingToStandard,

        AccordingToStandardAndDatabase,

        AccordingToStandardAndCyclic,

        NoAutomaticSending
    }

    /// <summary>
    /// Send behaviour parameter bound to a node, so that its default can depend on whether that
    /// node has a database node.
    /// </summary>
    class ILSendBehaviorParameter : EnumParameter
    {
        /// <summary>
        /// Node consulted by Default; each constructor sets it.
        /// </summary>
        private readonly Node moNode;

        //Constructor for defaults
        public ILSendBehaviorParameter(EnumParameter oOther, Node oNewNode) : base(oOther)
        {
            moNode = oNewNode;
        }

        // Constructor for group
        public ILSendBehaviorParameter(Node oNode, string parameterName) : base(parameterName, SendBehavior.AccordingToStandard,
            SendBehavior.AccordingToStandardAndCyclic, SendBehavior.NoAutomaticSending, CANoeILNL_AUTOSAR_Eth.config.Properties.Resources.SendBehaviour_Infostring)
        {
            moNode = oNode;
        }

        /// <summary>
        /// Example: for a node whose DBNode is set, this yields AccordingToStandardAndDatabase; for
        /// a node without one, it yields whatever default the base parameter was constructed with.
        /// </summary>
        public override Enum Default
        {
            get
            {
                if (moNode.DBNode != null)
                {
                    return SendBehavior.AccordingToStandardAndDatabase;
                }
                else
                {
                    return base.Default;
                }
            }
        }

        /// <summary>
        /// Both bounds report an empty string instead of an enum value; ILTCPBehaviour overrides
        /// them the same way.
        /// </summary>
        public override Object MinObject
        {
            get { return string.Empty;}
        }

        public override Object MaxObject
        {
            get { return string.Empty; }
        }
    }

    /// <summary>
    /// Container for tcp behaviour
    /// </summary>
    enum TCPBehaviour
    {
        Off,

        AtILStartAndStop,
    }

    /// <summary>
    /// TCP behaviour parameter whose name and info text come from resources; it is built with Off
    /// and AtILStartAndStop as its values.
    /// </summary>
    class ILTCPBehaviour : EnumParameter
    {
        public ILTCPBehaviour() : base(CANoeILNL_AUTOSAR_Eth.config.Properties.Resources.TCP_PropertyName, TCPBehaviour.Off,
            TCPBehaviour.Off, TCPBehaviour.AtILStartAndStop, CANoeILNL_AUTOSAR_Eth.config.Properties.Resources.TCP_Infostring)
        {
        }

        public override Object MinObject
        {
            get { return string.Empty; }
        }

        public override Object MaxObject
        {
            get { return string.Empty; }
        }
    }
    


    public class Configuration : IConfiguration
    {
        /// <summary>
        /// Node that was detached last, kept only until the next attach; null when there is none
        /// pending.
        /// </summary>
        private Node moFormerNode = null;
        /// <summary>
        /// Must run before attach and detach events can be handled; Finalize removes both
        /// subscriptions again.
        /// </summary>
        public void Initialize(Application oApplication, Vector.CANoe.NodeLayer.Configuration.NodeLayer oNodeLayer)
        {
            oNodeLayer.NodeAttached += new Vector.CANoe.NodeLayer.Configuration.NodeLayer.NodeAttachedDetachedHandler(this.NodeLayer_NodeAttached);
            oNodeLayer.NodeDetached += new Vector.CANoe.NodeLayer.Configuration.NodeLayer.NodeAttachedDetachedHandler(this.NodeLayer_NodeDetached);
        }



        private void NodeLayer_NodeAttached(Vector.CANoe.NodeLayer.Configuration.NodeLayer oNodeLayer, ReadOnlyNodes oNodes, Node oNode)
        {
            // Example: if node "A" is detached and "A" is the next node attached, its settings
            // carry over; if "B" is attached instead, "B" gets new parameters and "A" is
            // forgotten.
            if(moFormerNode != null && moFormerNode.Name == oNode.Name)
            {
                // Send behaviour is rebuilt around the new node so that its Default checks the new
                // node's DBNode; every other parameter is taken over as it stands in the former
                // node's collections.
                oNode.Parameters.Add(new ILSendBehaviorParameter((EnumParameter)moFormerNode.Parameters[CANoeILNL_AUTOSAR_Eth.config.Properties.Resources.SendBehaviour_PropertyName], oNode));
                oNode.Parameters.Add(moFormerNode.Parameters[CANoeILNL_AUTOSAR_Eth.config.Properties.Resources.CycleTime_PropertyName]);
                oNode.Parameters.Add(moFormerNode.Parameters[CANoeILNL_AUTOSAR_Eth.config.Properties.Resources.TCP_PropertyName]);
                
                oNode.Parameters.Add(moFormerNode.Parameters["IncrementAliveCounters"]);
                oNode.Parameters.Add(moFormerNode.Parameters["UpdateCRCsAndLengths"]);

                // The group has to be created, with Source as its first parameter, before the
                // lines below look it up by the name SDSettings.
                oNode.AddNewGroup("SDSettings", moFormerNode.ParameterGroups["SDSettings"].Parameters["Source"]);

                oNode.ParameterGroups["SDSettings"].Parameters.Add(moFormerNode.ParameterGroups["SDSettings"].Parameters["MulticastIp"]);
                oNode.ParameterGroups["SDSettings"].Parameters.Add(moFormerNode.ParameterGroups["SDSettings"].Parameters["MulticastIPv6"]);
                oNode.ParameterGroups["SDSettings"].Parameters.Add(moFormerNode.ParameterGroups["SDSettings"].Parameters["MulticastPort"]);
                oNode.ParameterGroups["SDSettings"].Parameters.Add(moFormerNode.ParameterGroups["SDSettings"].Parameters["CyclicOfferDelay"]);
                oNode.ParameterGroups["SDSettings"].Parameters.Add(moFormerNode.ParameterGroups["SDSettings"].Parameters["TTL"]);


                oNode.Parameters.Add(moFormerNode.Parameters["MaxUDPMessageLength"]);
                oNode.Parameters.Add(moFormerNode.Parameters["MaxSDMessageLength"]);

                // Cleared so that a later attach with the same name does not take over these
                // parameters a second time.
                moFormerNode = null;

            }
            else
            {
                // New node: every parameter and the SDSettings group are created here, with Source
                // starting at Database.
                oNode.Parameters.Add(new ILSendBehaviorParameter(oNode,
                    CANoeILNL_AUTOSAR_Eth.config.Properties.Resources.SendBehaviour_PropertyName));

                oNode.Parameters.Add(new IntegerParameter(CANoeILNL_AUTOSAR_Eth.config.Properties.Resources.CycleTime_PropertyName, 0, 0, 86400000,
                    CANoeILNL_AUTOSAR_Eth.config.Properties.Resources.CycleTime_Infostring));
                oNode.Parameters.Add(new ILTCPBehaviour());

                oNode.Parameters.Add(new EnumParameter("IncrementAliveCounters", false, Boolean.False, Boolean.True, Boolean.True));
                
                oNode.Parameters.Add(new EnumParameter("UpdateCRCsAndLengths", false, Boolean.False, Boolean.True, Boolean.True));


                oNode.AddNewGroup("SDSettings", new EnumParameter("Source", false, SDSettingsSource.Database, SDSettingsSource.Database, SDSettingsSource.ILConfiguration));

                oNode.ParameterGroups["SDSettings"].Parameters.Add(new StringParameter("MulticastIp", false, ""));
                oNode.ParameterGroups["SDSettings"].Parameters.Add(new StringParameter("MulticastIPv6", false, ""));
                oNode.ParameterGroups["SDSettings"].Parameters.Add(new IntegerParameter("MulticastPort", false, 0, 30490, 65535));
                oNode.ParameterGroups["SDSettings"].Parameters.Add(new IntegerParameter("CyclicOfferDelay", false, 1, 1000, int.MaxValue, "ms"));
                oNode.ParameterGroups["SDSettings"].Parameters.Add(new IntegerParameter("TTL", false, 1, 300, 16777216, "s"));

                oNode.Parameters.Add(new IntegerParameter("MaxUDPMessageLength", false, 64, 1472, 65519, "bytes"));
                oNode.Parameters.Add(new IntegerParameter("MaxSDMessageLength", false, 64, 1472, 65519, "bytes"));
                // Cleared here as well, so a remembered node survives only one attach whether or
                // not the names match.
                moFormerNode = null;
            }
            // Paired with the removal in NodeLayer_NodeDetached, so a detached node no longer
            // raises DatabaseChanged into this handler.
            oNode.DatabaseChanged += new Node.DatabaseChangedHandler(oNode_DatabaseChanged);
            

        }

        private void oNode_DatabaseChanged(Node oNode, INode oDBNode)
        {
        }

        private void NodeLayer_NodeDetached(Vector.CANoe.NodeLayer.Configuration.NodeLayer oNodeLayer, Vector.CANoe.NodeLayer.Configuration.ReadOnlyNodes oNodes, Node oNode)
        {
            // Remembered so that a node re-attached under the same name keeps its settings; a
            // second detach before any attach replaces the first node.
            moFormerNode = oNode;
            oNode.DatabaseChanged -= new Node.DatabaseChangedHandler(oNode_DatabaseChanged);
        }

        /// <summary>
        /// Counterpart of Initialize; after this, attaching and detaching nodes no longer touches
        /// their parameters.
        /// </summary>
        public void Finalize(Application oApplication, Vector.CANoe.NodeLayer.Configuration.NodeLayer oNodeLayer)
        {
            oNodeLayer.NodeAttached -= new Vector.CANoe.NodeLayer.Configuration.NodeLayer.NodeAttachedDetachedHandler(this.NodeLayer_NodeAttached);
            oNodeLayer.NodeDetached -= new Vector.CANoe.NodeLayer.Configuration.NodeLayer.NodeAttachedDetachedHandler(this.NodeLayer_NodeDetached);
        }
    }
}

// Stand-in for Vector CANoe's node layer configuration API: the host's own assemblies, which no registry serves.
// Written from this project's calls: what Configuration.cs calls, and what the host's part needs to drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Vector.CANoe.NodeLayer.Configuration.Parameter;
using Vector.COMdbLib;

namespace Vector.COMdbLib
{
    /// <summary>
    /// A node of the database
    /// </summary>
    public interface INode
    {
    }

    public class DatabaseNode : INode
    {
        public DatabaseNode(string sName)
        {
            Name = sName;
        }

        public string Name { get; }
    }
}

namespace Vector.CANoe.NodeLayer
{
    /// <summary>
    /// The host application, only passed through
    /// </summary>
    public class Application
    {
    }
}

namespace Vector.CANoe.NodeLayer.Configuration
{
    public interface IConfiguration
    {
        void Initialize(Application oApplication, NodeLayer oNodeLayer);

        void Finalize(Application oApplication, NodeLayer oNodeLayer);
    }

    public class NodeLayer
    {
        public delegate void NodeAttachedDetachedHandler(NodeLayer oNodeLayer, ReadOnlyNodes oNodes, Node oNode);

        public event NodeAttachedDetachedHandler NodeAttached;
        public event NodeAttachedDetachedHandler NodeDetached;

        private readonly List<Node> moNodes = new List<Node>();

        public NodeLayer()
        {
            Nodes = new ReadOnlyNodes(moNodes);
        }

        public ReadOnlyNodes Nodes { get; }

        public void Attach(Node oNode)
        {
            moNodes.Add(oNode);
            NodeAttached?.Invoke(this, Nodes, oNode);
        }

        public void Detach(Node oNode)
        {
            moNodes.Remove(oNode);
            NodeDetached?.Invoke(this, Nodes, oNode);
        }
    }

    public class ReadOnlyNodes : ReadOnlyCollection<Node>
    {
        public ReadOnlyNodes(IList<Node> oNodes) : base(oNodes)
        {
        }
    }

    public class Node
    {
        public delegate void DatabaseChangedHandler(Node oNode, INode oDBNode);

        public event DatabaseChangedHandler DatabaseChanged;

        private INode moDBNode;

        public Node(string sName)
        {
            Name = sName;
        }

        public string Name { get; }

        public Parameters Parameters { get; } = new Parameters();

        public ParameterGroups ParameterGroups { get; } = new ParameterGroups();

        public INode DBNode
        {
            get { return moDBNode; }
            set
            {
                moDBNode = value;
                DatabaseChanged?.Invoke(this, value);
            }
        }

        public void AddNewGroup(string sName, ParameterBase oFirstParameter)
        {
            ParameterGroups.Add(new ParameterGroup(sName));
            ParameterGroups[sName].Parameters.Add(oFirstParameter);
        }
    }

    public class ParameterGroup
    {
        public ParameterGroup(string sName)
        {
            Name = sName;
        }

        public string Name { get; }

        public Parameters Parameters { get; } = new Parameters();
    }

    public class Parameters : KeyedCollection<string, ParameterBase>
    {
        protected override string GetKeyForItem(ParameterBase oParameter)
        {
            return oParameter.Name;
        }
    }

    public class ParameterGroups : KeyedCollection<string, ParameterGroup>
    {
        protected override string GetKeyForItem(ParameterGroup oGroup)
        {
            return oGroup.Name;
        }
    }
}

namespace Vector.CANoe.NodeLayer.Configuration.Parameter
{
    public abstract class ParameterBase
    {
        private readonly object moMin;
        private readonly object moDefault;
        private readonly object moMax;
        private object moValue;

        protected ParameterBase(string sName, string sInfoString, object oMin, object oDefault, object oMax)
        {
            Name = sName;
            InfoString = sInfoString;
            moMin = oMin;
            moDefault = oDefault;
            moMax = oMax;
        }

        protected ParameterBase(ParameterBase oOther) : this(oOther.Name, oOther.InfoString, oOther.moMin, oOther.moDefault, oOther.moMax)
        {
            moValue = oOther.moValue;
        }

        public string Name { get; }

        public string InfoString { get; }

        /// <summary>
        /// Min and max as the host shows them
        /// </summary>
        public virtual Object MinObject
        {
            get { return moMin; }
        }

        public virtual Object MaxObject
        {
            get { return moMax; }
        }

        public virtual Object DefaultObject
        {
            get { return moDefault; }
        }

        /// <summary>
        /// The user's value; the default until one is set. A value outside min..max is refused.
        /// </summary>
        public Object Value
        {
            get { return moValue ?? DefaultObject; }
            set
            {
                if (moMin != null && (Comparer.Default.Compare(value, moMin) < 0 || Comparer.Default.Compare(value, moMax) > 0))
                {
                    throw new ArgumentException($"{Name} takes {moMin} to {moMax}, not {value}");
                }
                moValue = value;
            }
        }
    }

    public class EnumParameter : ParameterBase
    {
        public EnumParameter(EnumParameter oOther) : base(oOther)
        {
        }

        public EnumParameter(string sName, Enum oMin, Enum oDefault, Enum oMax, string sInfoString) : base(sName, sInfoString, oMin, oDefault, oMax)
        {
        }

        public EnumParameter(string sName, bool bFlag, Enum oMin, Enum oDefault, Enum oMax) : base(sName, string.Empty, oMin, oDefault, oMax)
        {
        }

        public virtual Enum Default
        {
            get { return (Enum)base.DefaultObject; }
        }

        public override Object DefaultObject
        {
            get { return Default; }
        }
    }

    public class IntegerParameter : ParameterBase
    {
        public IntegerParameter(string sName, int iMin, int iDefault, int iMax, string sInfoString) : base(sName, sInfoString, iMin, iDefault, iMax)
        {
        }

        public IntegerParameter(string sName, bool bFlag, int iMin, int iDefault, int iMax) : base(sName, string.Empty, iMin, iDefault, iMax)
        {
        }

        public IntegerParameter(string sName, bool bFlag, int iMin, int iDefault, int iMax, string sUnit) : this(sName, bFlag, iMin, iDefault, iMax)
        {
        }
    }

    public class StringParameter : ParameterBase
    {
        public StringParameter(string sName, bool bFlag, string sDefault) : base(sName, string.Empty, null, sDefault, null)
        {
        }
    }
}

// CANoe's part and no more: loads the plug-in's configuration, hands it a node layer and, a command a line
// from standard input, attaches and detaches nodes, sets their database nodes and parameters, and shows them.
using System;
using System.Linq;
using Vector.CANoe.NodeLayer;
using Vector.CANoe.NodeLayer.Configuration;
using Vector.CANoe.NodeLayer.Configuration.Parameter;
using Vector.COMdbLib;

Application oApplication = new Application();
NodeLayer oNodeLayer = new NodeLayer();
IConfiguration oConfiguration = new CANoeILNL_AUTOSAR_Eth.config.Configuration();
oConfiguration.Initialize(oApplication, oNodeLayer);

string sLine;
while ((sLine = Console.ReadLine()) != null)
{
    // At most four words are kept, so a set value may hold spaces: "set A X a b" gives "a b" as
    // the fourth word.
    string[] asWords = sLine.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
    try
    {
        // A blank line splits into no words, so this gives null and the line is skipped.
        switch (asWords.FirstOrDefault())
        {
            case null:
                break;
            case "attach":
                Node oNode = new Node(asWords[1]);
                // Without a third word the node gets no database node.
                oNode.DBNode = asWords.Length > 2 ? new DatabaseNode(asWords[2]) : null;
                oNodeLayer.Attach(oNode);
                break;
            case "detach":
                oNodeLayer.Detach(FindNode(asWords[1]));
                break;
            case "db":
                FindNode(asWords[1]).DBNode = asWords.Length > 2 ? new DatabaseNode(asWords[2]) : null;
                break;
            case "set":
                string[] asPath = asWords[2].Split('/');
                Node oOwner = FindNode(asWords[1]);
                // "Group/Name" selects a parameter in a group. Any third segment is ignored. An
                // unknown name throws, and the general catch below prints that.
                ParameterBase oParameter = asPath.Length > 1 ? oOwner.ParameterGroups[asPath[0]].Parameters[asPath[1]] : oOwner.Parameters[asPath[0]];
                // The type comes from the default, so the text is parsed into that type and can
                // then be compared against min and max.
                Type oType = oParameter.DefaultObject.GetType();
                oParameter.Value = oType.IsEnum ? Enum.Parse(oType, asWords[3]) : Convert.ChangeType(asWords[3], oType);
                break;
            case "show":
                Node oShown = FindNode(asWords[1]);
                foreach (ParameterBase oEach in oShown.Parameters)
                {
                    Show("", oEach);
                }
                foreach (ParameterGroup oGroup in oShown.ParameterGroups)
                {
                    foreach (ParameterBase oEach in oGroup.Parameters)
                    {
                        Show(oGroup.Name + "/", oEach);
                    }
                }
                break;
            default:
                throw new ArgumentException("unknown command; use attach, detach, db, set or show");
        }
    }
    catch (IndexOutOfRangeException)
    {
        Console.WriteLine($"{sLine}: a word is missing");
    }
    catch (Exception oException)
    {
        Console.WriteLine($"{sLine}: {oException.Message}");
    }
}

// This runs only after standard input ends.
oConfiguration.Finalize(oApplication, oNodeLayer);

Node FindNode(string sName)
{
    // The first attached node of that name is used, even if others share it.
    return oNodeLayer.Nodes.FirstOrDefault(oNode => oNode.Name == sName) ?? throw new ArgumentException($"no node {sName} is attached");
}

void Show(string sPrefix, ParameterBase oParameter)
{
    Console.WriteLine($"{sPrefix}{oParameter.Name} = {oParameter.Value} | default {oParameter.DefaultObject} | min {oParameter.MinObject} | max {oParameter.MaxObject} | {oParameter.InfoString}");
}

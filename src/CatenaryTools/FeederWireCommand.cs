/*
 * A CatenaryCommand whose only change is the family name 正馈线, assigned in its constructor.
 */
using Autodesk.Revit.Attributes;

namespace CatenaryTools
{
    /// <summary>
    /// 功能：创建正馈线
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class FeederWireCommand : CatenaryCommand
    {
        public FeederWireCommand()
        {
            familyName = "正馈线";
        }
    }
}

/*
 * A CatenaryCommand whose only change is the family name 回流线, assigned in its constructor.
 */
using Autodesk.Revit.Attributes;

namespace CatenaryTools
{
    /// <summary>
    /// 功能：创建回流线
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class ReturnWireCommand : CatenaryCommand
    {
        public ReturnWireCommand()
        {
            familyName = "回流线";
        }
    }
}

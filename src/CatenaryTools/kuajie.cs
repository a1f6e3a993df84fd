/*
 * A CatenaryCommand whose only change is the family name 跨接线, assigned in its constructor.
 */
using Autodesk.Revit.Attributes;

namespace CatenaryTools
{
    /// <summary>
    /// 功能：创建跨接线
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class kuajie : CatenaryCommand
    {
        public kuajie()
        {
            familyName = "跨接线";
        }
    }
}

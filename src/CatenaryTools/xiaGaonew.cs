/*
 * Reuses xiaDinew unchanged, except that its constructor sets the inherited isGao flag to true.
 */
using Autodesk.Revit.Attributes;

namespace CatenaryTools
{
    /// <summary>
    /// 功能：双腕臂高侧一组与单腕臂之间的承力索、接触线和5根吊弦
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class xiaGaonew : xiaDinew
    {
        public xiaGaonew()
        {
            isGao = true;
        }
    }
}

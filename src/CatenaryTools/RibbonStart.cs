/*
 * Builds the add-in's ribbon when Revit starts. OnStartup creates one custom tab, adds five panels
 * to it and fills each panel with large-icon push buttons. A button stores only the shared
 * assembly path and a full command class name, so Revit loads and runs that class from the
 * assembly when the button is clicked. Icons come from one image folder by appending a file name
 * to its path. OnShutdown does no cleanup and reports success.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace CatenaryTools
{

    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    class RibbonStart : IExternalApplication
    {
        //实现这个接口的OnShutdown方法
        public Result OnShutdown(UIControlledApplication application)
        {
            // Startup creates no resources that need releasing here, so shutdown simply reports
            // success.
            return Result.Succeeded;
        }
        //实现这个接口的OnStartup方法
        public Result OnStartup(UIControlledApplication application)
        {
            //定义一个string类型的变量来接受插件dll文件的路径
            const string thisassemblypath = @"C:\ProgramData\Autodesk\Revit\Addins\2016\talvirel\talvirel.dll";
            // The trailing backslash lets each icon file name be appended by plain string
            // concatenation. Both paths are fixed absolute locations, so the assembly and its
            // image folder must be installed exactly there for the buttons and icons to work.
            const string iconpath = @"C:\ProgramData\Autodesk\Revit\Addins\2016\talvirel\img\";
            //创建自定义的选项卡
            application.CreateRibbonTab("接触网BIM建模");
            //创建选项卡中的面板
            RibbonPanel ribbonpanel1 = application.CreateRibbonPanel("接触网BIM建模", "单腕臂区");
            //创建一个PushButtonData类型的变量来添加单一按钮的文字和内容
            PushButtonData pushbutton1 = new PushButtonData("单-单", "单-单", thisassemblypath, "CatenaryTools.SingleArmCatenaryCommand");
            // The icon folder plus the file name becomes an absolute file URI, which the button
            // keeps as its large image.
            pushbutton1.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(iconpath + "直线.png"));
            // The button data, including its image, must be fully set before AddItem places it on
            // the panel.
            ribbonpanel1.AddItem(pushbutton1);

            // 第二个面板
            RibbonPanel ribbonpanel2 = application.CreateRibbonPanel("接触网BIM建模", "双腕臂区");
            // The class-name string is only resolved when the button is clicked. If it does not
            // match a type's namespace and name in the assembly, the failure appears at click
            // time, not at startup.
            PushButtonData pushbutton2 = new PushButtonData("高-低", "高-低", thisassemblypath, "CatenaryTools.shuanggd");
            pushbutton2.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(iconpath + "高低.png"));
            ribbonpanel2.AddItem(pushbutton2);
            PushButtonData pushbutton3 = new PushButtonData("高-高", "高-高", thisassemblypath, "CatenaryTools.shuanggg");
            pushbutton3.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(iconpath + "高高.png"));
            ribbonpanel2.AddItem(pushbutton3);

            // This panel holds eleven buttons, which appear in the order AddItem is called on it.
            RibbonPanel ribbonpanel3 = application.CreateRibbonPanel("接触网BIM建模", "棘轮起锚区");
            PushButtonData pushbutton6 = new PushButtonData("高", "高", thisassemblypath, "CatenaryTools.xiaGao");
            pushbutton6.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(iconpath + "高小.png"));
            ribbonpanel3.AddItem(pushbutton6);
            PushButtonData pushbutton7 = new PushButtonData("低", "低", thisassemblypath, "CatenaryTools.CatenaryDropperCommand");
            pushbutton7.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(iconpath + "低小.png"));
            ribbonpanel3.AddItem(pushbutton7);
            // The first constructor argument is the button's internal name and the second is its
            // visible text. In this method both are always the same label.
            PushButtonData pushbutton61 = new PushButtonData("高挑", "高挑", thisassemblypath, "CatenaryTools.xiaGaonew");
            pushbutton61.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(iconpath + "高挑.png"));
            ribbonpanel3.AddItem(pushbutton61);
            PushButtonData pushbutton71 = new PushButtonData("低挑", "低挑", thisassemblypath, "CatenaryTools.xiaDinew");
            pushbutton71.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(iconpath + "低挑.png"));
            ribbonpanel3.AddItem(pushbutton71);

            PushButtonData pushbutton8 = new PushButtonData("斜拉", "斜拉", thisassemblypath, "CatenaryTools.one2one");
            pushbutton8.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(iconpath + "斜拉.png"));
            ribbonpanel3.AddItem(pushbutton8);
            PushButtonData pushbutton9 = new PushButtonData("避雷线", "避雷线", thisassemblypath, "CatenaryTools.CatenaryCommand");
            pushbutton9.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(iconpath + "避雷线.png"));
            ribbonpanel3.AddItem(pushbutton9);
            PushButtonData pushbutton10 = new PushButtonData("中锚拉线", "中锚拉线", thisassemblypath, "CatenaryTools.zhongmao");
            pushbutton10.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(iconpath + "中锚拉线.png"));
            ribbonpanel3.AddItem(pushbutton10);
            PushButtonData pushbutton11 = new PushButtonData("正馈线", "正馈线", thisassemblypath, "CatenaryTools.FeederWireCommand");
            pushbutton11.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(iconpath + "正馈线.png"));
            ribbonpanel3.AddItem(pushbutton11);
            PushButtonData pushbutton12 = new PushButtonData("回流线", "回流线", thisassemblypath, "CatenaryTools.ReturnWireCommand");
            pushbutton12.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(iconpath + "回流线.png"));
            ribbonpanel3.AddItem(pushbutton12);
            PushButtonData pushbutton13 = new PushButtonData("单链通用", "单链通用", thisassemblypath, "CatenaryTools.tongyong");
            pushbutton13.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(iconpath + "单链通用.png"));
            ribbonpanel3.AddItem(pushbutton13);
            PushButtonData pushbutton14 = new PushButtonData("跨接线", "跨接线", thisassemblypath, "CatenaryTools.kuajie");
            pushbutton14.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(iconpath + "跨接线.png"));
            ribbonpanel3.AddItem(pushbutton14);

            // 第四个面板
            RibbonPanel ribbonpanel4 = application.CreateRibbonPanel("接触网BIM建模", "线缆区");
            // The fourth panel's buttons follow the same pattern as the others: a label, the
            // shared assembly path, a command class name, then an icon from the shared folder.
            PushButtonData pushbutton15 = new PushButtonData("配置", "配置", thisassemblypath, "CatenaryTools.myExec");
            pushbutton15.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(iconpath + "设置.png"));
            ribbonpanel4.AddItem(pushbutton15);
            PushButtonData pushbutton16 = new PushButtonData("框选", "框选", thisassemblypath, "CatenaryTools.xianlan");
            pushbutton16.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(iconpath + "框选.png"));
            ribbonpanel4.AddItem(pushbutton16);
            PushButtonData pushbutton17 = new PushButtonData("载入", "载入", thisassemblypath, "CatenaryTools.zairu");
            pushbutton17.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(iconpath + "载入.png"));
            ribbonpanel4.AddItem(pushbutton17);

            // 第五个面板
            RibbonPanel ribbonpanel5 = application.CreateRibbonPanel("接触网BIM建模", "说明");
            // The last panel holds a single button, so adding it completes the ribbon setup.
            PushButtonData pushbutton18 = new PushButtonData("说明", "说明", thisassemblypath, "CatenaryTools.AboutCommand");
            pushbutton18.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(iconpath + "说明.png"));
            ribbonpanel5.AddItem(pushbutton18);
            // Returning Succeeded tells Revit that startup finished. An exception from any of the
            // ribbon calls above leaves the method before this line is reached.
            return Result.Succeeded;

        }
    }

}

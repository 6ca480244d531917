using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Markup;

// 有关程序集的常规信息通过下列  属性集
// 控制。更改这些属性的值即可修改
// 与程序集关联的信息。
[assembly: AssemblyTitle("HoorayClient")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Microsoft")]
[assembly: AssemblyProduct("HoorayClient")]
[assembly: AssemblyCopyright("Copyright ©  2015")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// 将 ComVisible 设置为 false 使此程序集中的类型
// 对 COM 组件不可见。如果需要从 COM 访问此程序集中的类型
// 则将该类型上的 ComVisible 属性设置为 true。
[assembly: ComVisible(false)]
[assembly: InternalsVisibleTo("MelvoLor.Tests")]

[assembly: NeutralResourcesLanguage("zh-Hans")]
[assembly: System.Windows.ThemeInfo(System.Windows.ResourceDictionaryLocation.None, System.Windows.ResourceDictionaryLocation.SourceAssembly)]

[assembly: XmlnsDefinition("http://schemas.alverel.com/controls", "Hooray.Common.CustomizedControls")]
[assembly: XmlnsDefinition("http://schemas.alverel.com/controls", "Hooray.Common.Controls")]
[assembly: XmlnsDefinition("http://schemas.alverel.com/controls", "Hooray.Common.Extends")]
[assembly: XmlnsDefinition("http://schemas.alverel.com/controls", "WPFSamples.NumericTextBox")]
[assembly: XmlnsDefinition("http://schemas.alverel.com/controls", "Hooray.Common.Converter")]
[assembly: XmlnsDefinition("http://schemas.alverel.com/controls", "Hooray.Common.Controls.WhiteBoardPanel")]
[assembly: XmlnsDefinition("http://schemas.alverel.com/controls", "MelvoLor.Controls.Gif")]

[assembly: XmlnsDefinition("http://schemas.alverel.com/controls", "Hooray.Common.Controls.ChatRoom")]

//程序集的版本信息由下面四个值组成: 
//
//      主版本
//      次版本 
//      生成号
//      修订号
//
[assembly: AssemblyVersion("2.0.2.0")]
[assembly: AssemblyFileVersion("2.0.2.0")]

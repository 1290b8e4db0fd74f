using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Resources;

// ОБЩИЕ СВЕДЕНИЯ ОБ ЭТОЙ СБОРКЕ
// Следующий набор атрибутов управляет значениями метаданных этой сборки.
// Измените значения этих атрибутов, чтобы изменить данные этой сборки.

[assembly: AssemblyTitle("QuataVik.FlexibleTreeView")]
[assembly: AssemblyDescription("QuataVik.FlexibleTreeView allows you to use flexible treeviews with flexible buttons")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("QuataVik")]
[assembly: AssemblyProduct("QuataVik.FlexibleTreeView")]
[assembly: AssemblyCopyright("Copyright © 2021")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: NeutralResourcesLanguageAttribute("en")]

// Параметр ComVisible со значением FALSE делает типы в сборке невидимыми
// для COM-компонентов. Если необходимо обратиться к типу в этой сборке через
// COM, задайте атрибуту ComVisible значение TRUE для этого типа.
[assembly: ComVisible(false)]

// The tests reach the internal dialogs and satellites (FormAbout, ColorPaletteControl, GradientAngleEditor) as their callers do.
[assembly: InternalsVisibleTo("QuataVik.FlexibleTreeView.Tests")]

// Следующий GUID служит для идентификации idtypelib, если этот проект будет видимым для COM
[assembly: GuidAttribute("93124DB0-B2CA-409c-8024-A47CFEE74AE4")]

// Сведения о версии сборки состоят из следующих четырех значений:
//
//      Основной номер версии
//      Дополнительный номер версии 
//      Номер сборки
//      Редакция
//
[assembly: AssemblyVersion("5.1.10.0")]
[assembly: AssemblyFileVersion("5.1.10")]
[assembly : System.Resources.SatelliteContractVersionAttribute("5.1.10.0")]

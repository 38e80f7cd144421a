// Stand-in for Telerik's document libraries (Telerik.Windows.*): namespaces the code only imports.
// Each holds one type, ImportedOnly, because a namespace exists in an assembly only with a type in it.
namespace Telerik.Windows.Documents.Fixed.Model { public static class ImportedOnly { } }
namespace Telerik.Windows.Documents.Fixed.Model.Editing { public static class ImportedOnly { } }
namespace Telerik.Windows.Documents.Fixed.Model.Editing.Tables { public static class ImportedOnly { } }
namespace Telerik.Windows.Documents.Fixed.Model.Editing.Flow { public static class ImportedOnly { } }
namespace Telerik.Windows.Documents.Fixed.Model.ColorSpaces { public static class ImportedOnly { } }
namespace Telerik.Windows.Documents.Fixed.Model.Objects { public static class ImportedOnly { } }
namespace Telerik.Windows.Documents.Fixed.Model.Data { public static class ImportedOnly { } }
namespace Telerik.Windows.Documents.Fixed.Model.Resources { public static class ImportedOnly { } }
namespace Telerik.Windows.Documents.Fixed.Model.Graphics { public static class ImportedOnly { } }
namespace Telerik.Windows.Documents.Fixed.Model.Fonts { public static class ImportedOnly { } }
namespace Telerik.Windows.Documents.Model { public static class ImportedOnly { } }
namespace Telerik.Windows.Documents.Spreadsheet.Model { public static class ImportedOnly { } }
namespace Telerik.Windows.Documents.Spreadsheet.Model.Shapes { public static class ImportedOnly { } }
namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders { public static class ImportedOnly { } }
namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx { public static class ImportedOnly { } }
namespace Telerik.Windows.Documents.Spreadsheet.Expressions { public static class ImportedOnly { } }
namespace Telerik.Windows.Documents.Spreadsheet.Expressions.Functions { public static class ImportedOnly { } }
namespace Telerik.Windows.Documents.Spreadsheet.Theming { public static class ImportedOnly { } }
namespace Telerik.Windows.Documents.Spreadsheet.Utilities { public static class ImportedOnly { } }
namespace Telerik.Windows.Documents.Spreadsheet.PropertyBags { public static class ImportedOnly { } }
namespace Telerik.Windows.Zip { public static class ImportedOnly { } }
namespace Telerik.Charting { public static class ImportedOnly { } }
namespace Telerik.WinForms.Documents.FormatProviders.Docx { public static class ImportedOnly { } }
namespace Telerik.WinForms.Documents.FormatProviders.Pdf { public static class ImportedOnly { } }
namespace Telerik.WinForms.Documents.FormatProviders.Txt { public static class ImportedOnly { } }
namespace Telerik.WinForms.Documents.UI.Extensibility { public static class ImportedOnly { } }

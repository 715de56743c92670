using System.ComponentModel;
namespace Xceed.Editors.Design
{
  internal class BlankExpandableObjectConverter : ExpandableObjectConverter
  {
  }
}

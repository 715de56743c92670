using System;

namespace Xceed.Utils.Design
{
  /// <summary>
  /// Data of the events on property specs.
  /// </summary>
  internal class PropertySpecEventArgs : EventArgs
  {
  }
}

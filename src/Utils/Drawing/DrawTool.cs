using System;
namespace Xceed.Utils.Drawing
{
  internal static class DrawTool
  {
  }
}

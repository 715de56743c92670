/*
 * A Column subtype with no added behavior. Its CreateInstance override makes clones, built through
 * the protected copy constructor, stay EmptyColumn.
 */
using System;
using Xceed.Editors;

namespace Xceed.Grid.Design
{
  public class EmptyColumn : Column
  {
    protected EmptyColumn( Column emptyColumn )
      : base( emptyColumn )
    {
    }

    public EmptyColumn( string fieldName )
      : base( fieldName )
    {
    }

    public EmptyColumn( string fieldName, Type dataType )
      : base( fieldName, dataType )
    {
    }

    protected override Column CreateInstance()
    {
      return new EmptyColumn( this );
    }
  }
}

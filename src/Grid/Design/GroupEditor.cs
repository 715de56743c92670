namespace Xceed.Grid.Design
{
  /// <summary>
  /// Display copy of a group template in the designer's own grid; design actions on it are applied
  /// to the persisted template it was created from.
  /// </summary>
  internal class GroupEditor : Group
  {
    public GroupEditor( Group persistedGroup )
      : base()
    {
      m_persistedGroup = persistedGroup;
    }

    /// <summary>
    /// Groups built from this template keep its persisted group.
    /// </summary>
    protected GroupEditor( GroupEditor template )
      : base( template )
    {
      m_persistedGroup = template.PersistedGroup;
    }

    protected override Group CreateInstance()
    {
      return new GroupEditor( this );
    }

    public Group PersistedGroup
    {
      get
      {
        return m_persistedGroup;
      }
    }

    private Group m_persistedGroup;
  }
}

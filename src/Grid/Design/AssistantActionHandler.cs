using System;

namespace Xceed.Grid.Design
{
  internal class AssistantActionHandler
  {
    public static void PerformAction( GridControlEditor sender, String action )
    {
      if( sender == null )
        throw new ArgumentNullException( "sender" );

      if( action == null )
        throw new ArgumentNullException( "action" );

      // An empty action is ignored rather than rejected.
      if( action.Length == 0 )
        return;

      // trim any trailing forward or back slashes from the action.
      action = action.TrimEnd( '/', '\\' );

      // Enum.Parse matches names case-sensitively, so "CloseAssistant/" works after trimming but
      // "closeassistant" fails.
      try
      {
        // Convert the string into an AssistantAction value
        AssistantAction assistantAction = ( AssistantAction )( Enum.Parse( typeof( AssistantAction ), action ) );

        // Perform the action
        AssistantActionHandler.PerformAction( sender, assistantAction );
      }
      catch( ArgumentException ex )
      {
        // Enum.Parse resulted in an exception, throw a more descriptive one
        throw ( new System.Exception( "Invalid action specified in gridaction:// URL.", ex ) );
      }
    }


    public static void PerformAction( GridControlEditor sender, AssistantAction action )
    {
      if( sender == null )
        throw new ArgumentNullException( "sender" );

      // Only CloseAssistant has an effect; other values return silently.
      switch( action )
      {
        case AssistantAction.CloseAssistant:
          sender.GridAssistant.Visible = false;
          if( sender.PersistedGridControl != null )
          {
            // The grid is selected last so it is the component left selected.
            sender.SelectComponent( sender.PersistedGridControl.Parent, true );
            sender.SelectComponent( sender.PersistedGridControl, true );
          }
          break;
      }
    }
  }
}

/*
 * Handler signature for tab events, taking a sender and TabEventArgs.
 */
namespace Xceed.Grid.Design
{
  internal delegate void TabEventHandler( object sender, TabEventArgs e );
}

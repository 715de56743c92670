/*
 * Actions an assistant can request; only closing it is defined.
 */
namespace Xceed.Grid.Design
{
  internal enum AssistantAction
  {
    CloseAssistant,
  };
}

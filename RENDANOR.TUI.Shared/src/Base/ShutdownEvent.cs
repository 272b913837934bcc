/*
 * Declares a Prism pub/sub event type whose payload is an untyped object.
 */
using Prism.Events;

namespace RENDANOR.TUI.Base
{
    public class ShutdownEvent : PubSubEvent<object> { }
}

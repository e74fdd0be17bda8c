/*
 * Process-wide hub for item and log notifications. Callers report an item event, and subscribers
 * receive the result of the item's Clone rather than the caller's instance. Get creates the single
 * instance on its first call, and the private constructor keeps other code from making more. Log
 * passes only messages that have no nation or come from the host nation on to LogEvent.
 */
namespace HexagonGameProject.Data.Code {
  public class GameEventHandler {
    public delegate void ItemCreatedEventHandler(Item inItem);

    public delegate void LogEventHandler(string inMessage);

    private static GameEventHandler _instance;

    public event ItemCreatedEventHandler ItemCreatedEvent;
    public event ItemCreatedEventHandler ItemUsedEvent;
    public event ItemCreatedEventHandler ItemConsumedInTempleEvent;
    public event ItemCreatedEventHandler DeliveredEvent;
    public event ItemCreatedEventHandler ItemPickedUpEvent;
    public event LogEventHandler LogEvent;

    public void ItemCreated(Item inItem) {
      // Every item event hands subscribers inItem.Clone(), not inItem itself. A subscriber
      // therefore never receives the object the caller passed in.
      ItemCreatedEvent?.Invoke(inItem.Clone());
    }

    public void ItemUsed(Item inItem) {
      ItemUsedEvent?.Invoke(inItem.Clone());
    }

    public void ItemConsumedInTemple(Item inItem) {
      ItemConsumedInTempleEvent?.Invoke(inItem.Clone());
    }

    public void ItemPickedUp(Item inItem) {
      ItemPickedUpEvent?.Invoke(inItem.Clone());
    }

    public void ItemDelivered(Item inItem) {
      DeliveredEvent?.Invoke(inItem.Clone());
    }
    
    /// <summary>
    /// Raises LogEvent for messages without a nation or of the host nation.
    /// </summary>
    public void Log(string inMessage, Nation inNation = null) {
      if (inNation == null || inNation.IsHostNation()) {
        LogEvent?.Invoke(inMessage);
      }
    }

    public static GameEventHandler Get() {
      if (_instance == null) {
        _instance = new GameEventHandler();
      }
      return _instance;
    }

    private GameEventHandler() {
    }
  }
}

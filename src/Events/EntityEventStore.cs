/*
 * Memberless IEntityEventStore, registered as a singleton by AddSharedClient.
 */
using Shared.Events.Interfaces;

namespace Shared.Events;

public class EntityEventStore : IEntityEventStore;

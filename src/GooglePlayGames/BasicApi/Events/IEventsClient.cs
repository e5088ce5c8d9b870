/*
 * Declares an event visibility enum starting at 1 and an events client. The client fetches all
 * events or one event by id, answering each through a callback with a ResponseStatus, and
 * increments an event by id.
 */
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events
{

    public enum EventVisibility
    {
        Hidden = 1,
        Revealed = 2,
    }

    public interface IEventsClient
    {
        void FetchAllEvents(DataSource source,
                            Action<ResponseStatus, 
                                   List<IEvent>> callback);

        void FetchEvent(DataSource source,
                        string eventId,
                        Action<ResponseStatus, 
                               IEvent> callback);

        void IncrementEvent(string eventId, uint stepsToIncrement);
    }

}

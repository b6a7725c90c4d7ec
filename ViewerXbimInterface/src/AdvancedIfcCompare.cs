/*
 * Turns Serilog events into display text and forwards them to subscribers. InMemoryLogSink is a
 * Serilog sink: Serilog calls Emit for each event, and Emit passes it on to whatever is subscribed
 * to Logged, unless a rate limit is hit. Each event is wrapped in a one-element LogEventArgs.
 * EventViewModel wraps a single LogEvent and builds read-only strings from it. Summary joins the
 * time, level, logger, message and exception text, and ToString returns it. The sink and the view
 * model share no state.
 */
using daltaRio;
using Serilog;
using Serilog.Core;
using System;
using System.Collections.Generic;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.ProductExtension;


namespace ViewerXbimInterface
{
   //SERILOG
   namespace ViewModel
   {
   /// <summary>
   /// Wraps one log event and computes every property again on each get, so nothing is cached and
   /// each read reflects the wrapped event.
   /// </summary>
   public class EventViewModel
   {
      Serilog.Events.LogEvent loggingEvent;

      public EventViewModel(Serilog.Events.LogEvent loggingEvent)
      {
         this.loggingEvent = loggingEvent;
      }

      public string Logger
      {
         get
         {
            Serilog.Events.LogEventPropertyValue value;
            // Serilog sets "SourceContext" for loggers made with ForContext, so events logged
            // without it are shown as "<Global>".
            if (!loggingEvent.Properties.TryGetValue("SourceContext", out value))
            {
               return "<Global>";
            }

            return GetTextValue(value);
         }
      }

      public int ThreadId
      {
         get
         {
            Serilog.Events.LogEventPropertyValue value;
            // ThreadId exists only when an enricher added it, so its absence is shown as 0.
            if (!loggingEvent.Properties.TryGetValue("ThreadId", out value))
            {
               return 0;
            }

            return GetIntValue(value);
         }
      }

      /// <summary>
      /// Only scalar values yield text, so structured, sequence or dictionary values give an empty
      /// string.
      /// </summary>
      private string GetTextValue(Serilog.Events.LogEventPropertyValue value)
      {
         Serilog.Events.ScalarValue stringValue = value as Serilog.Events.ScalarValue;
         if (stringValue != null)
         {
            return stringValue.Value.ToString();
         }

         return "";
      }

      private int GetIntValue(Serilog.Events.LogEventPropertyValue value)
      {
         Serilog.Events.ScalarValue stringValue = value as Serilog.Events.ScalarValue;
         if (stringValue != null)
         {
            // This is an unboxing cast, so the scalar must box an int; any other boxed type throws
            // InvalidCastException.
            return (int)stringValue.Value;
         }

         return 0;
      }

      public string Message
      {
         get { return loggingEvent.RenderMessage(); }
      }

      public string Level
      {
         get
         {
            // Maps each of the six Serilog levels to a three-letter tag, and "[???]" covers any
            // other value.
            if (loggingEvent.Level == Serilog.Events.LogEventLevel.Debug)
            {
               return "[DBG]";
            }
            if (loggingEvent.Level == Serilog.Events.LogEventLevel.Error)
            {
               return "[ERR]";
            }
            if (loggingEvent.Level == Serilog.Events.LogEventLevel.Fatal)
            {
               return "[FAT]";
            }
            if (loggingEvent.Level == Serilog.Events.LogEventLevel.Information)
            {
               return "[INF]";
            }
            if (loggingEvent.Level == Serilog.Events.LogEventLevel.Verbose)
            {
               return "[VER]";
            }
            if (loggingEvent.Level == Serilog.Events.LogEventLevel.Warning)
            {
               return "[WRN]";
            }
            return "[???]";
         }
      }

      public string ErrorMessage
      {
         get
         {
            // With no exception this is empty, so Summary then ends in two trailing spaces.
            if (loggingEvent.Exception == null) { return ""; }

            var sb = new System.Text.StringBuilder();

            var ex = loggingEvent.Exception;

            //we may have a bunch of nested stacktraces
            var exStackTrace = ex.StackTrace;

            // Walks the InnerException chain outermost first, one message per line. An exception
            // wrapping one inner exception gives two lines. Only the outermost stack trace, taken
            // before the loop, is appended after them.
            while (ex != null)
            {
               sb.AppendLine(ex.Message);

               ex = ex.InnerException;
            }

            sb.AppendLine(exStackTrace);

            return sb.ToString();
         }
      }

      public string TimeStamp
      {
         // "t" is the current culture's short time pattern, so the date is not part of the text.
         get { return loggingEvent.Timestamp.ToString("t"); }
      }

      public string Summary => $"{TimeStamp}  {Level}  {Logger}  {Message}  {ErrorMessage}";


      public override string ToString()
      {
         return Summary;
      }
   }
   }

   /// <summary>
   /// Carries a sequence of events; Emit always sends one, but the type accepts any non-null
   /// sequence.
   /// </summary>
   public class LogEventArgs : EventArgs
   {
      public LogEventArgs(IEnumerable<Serilog.Events.LogEvent> loggingEvents)
      {
         if (loggingEvents == null)
         {
            throw new ArgumentNullException("loggingEvents");
         }

         LoggingEvents = loggingEvents;
      }

      public IEnumerable<Serilog.Events.LogEvent> LoggingEvents { get; private set; }
   }

   public partial class InMemoryLogSink : Serilog.Core.ILogEventSink
   {
      /// <summary>
      /// Adding and removing go through _eventLock, so they cannot race with Emit copying the
      /// delegate.
      /// </summary>
      public event EventHandler<LogEventArgs> Logged
      {
         add
         {
            lock (_eventLock)
            {
               _loggedEventHandlers += value;
            }
         }
         remove
         {
            lock (_eventLock)
            {
               _loggedEventHandlers -= value;
            }
         }
      }

      /// <summary>
      /// Counts the events passed on since the last reset; Emit compares it against EventsLimit.
      /// </summary>
      int _eventsTally = 0;
      /// <summary>
      /// The default of Int32.MaxValue means the limit is not reached in practice.
      /// </summary>
      public int EventsLimit = Int32.MaxValue;
      /// <summary>
      /// Seconds of quiet after which the count starts again.
      /// </summary>
      public int EventsResetInterval = 60;
      public string Tag;
      DateTime _lastEvent = DateTime.Now;
      readonly object _eventLock = new object();
      EventHandler<LogEventArgs> _loggedEventHandlers;

      /// <summary>
      /// Hands each event to the Logged handlers. Events after the first EventsLimit are dropped
      /// until EventsResetInterval seconds pass without an event, which starts the count again.
      /// </summary>
      public void Emit(Serilog.Events.LogEvent logEvent)
      {
         EventHandler<LogEventArgs> handlers;
         lock (_eventLock)
         {
            // Suppose EventsLimit is 3 and the interval is 60. Events at 0, 1 and 2 s pass and the
            // one at 3 s is dropped. _lastEvent is updated even for dropped events, so a steady
            // stream stays blocked. Only a gap longer than 60 s resets the tally.
            if ((DateTime.Now - _lastEvent).TotalSeconds > EventsResetInterval)
            {
               _eventsTally = 0;
            }
            _lastEvent = DateTime.Now;
            if (_eventsTally >= EventsLimit)
            {
               return;
            }
            _eventsTally++;
            // The delegate is copied under the lock and invoked outside it. Handlers therefore run
            // without holding the lock and may subscribe or unsubscribe without deadlock. Handler
            // exceptions reach the caller of Emit.
            handlers = _loggedEventHandlers;
         }
         handlers?.Invoke(this, new LogEventArgs(new[] { logEvent }));
      }

   }



}

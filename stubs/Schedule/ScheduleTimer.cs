// Stand-in for the Schedule library (ScheduleTimer), which no package registry serves:
// only the members SmartRnds.Service calls. A SimpleInterval fires at its start (at once
// when that is past) and then every interval.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Schedule
{
    public delegate void ScheduledEventHandler(object sender, ScheduledEventArgs e);

    public class ScheduledEventArgs : EventArgs
    {
        /// <summary>
        /// eventTime is dropped here. The real ScheduledEventArgs keeps it in EventTime.
        /// </summary>
        public ScheduledEventArgs(DateTime eventTime)
        {
        }
    }

    public class SimpleInterval
    {
        internal readonly DateTime Inicio;
        internal readonly TimeSpan Intervalo;

        public SimpleInterval(DateTime start, TimeSpan interval)
        {
            Inicio = start;
            Intervalo = interval;
        }
    }

    public class ScheduleTimer
    {
        private readonly List<SimpleInterval> eventos = new List<SimpleInterval>();

        // the timers' callback holds this object, so the timers stay alive while they run
        private readonly List<Timer> timers = new List<Timer>();

        public event ScheduledEventHandler Elapsed;

        public void AddEvent(SimpleInterval evento) => eventos.Add(evento);

        public void Start()
        {
            foreach (SimpleInterval evento in eventos)
            {
                TimeSpan espera = evento.Inicio - DateTime.Now;
                timers.Add(new Timer(Disparar, null, espera < TimeSpan.Zero ? TimeSpan.Zero : espera, evento.Intervalo));
            }
        }

        private void Disparar(object estado) => Elapsed?.Invoke(this, new ScheduledEventArgs(DateTime.Now));
    }
}

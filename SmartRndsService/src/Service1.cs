/*
 * Windows service that, on start, reads a repeat interval in minutes from the RNDS/INTERVALO
 * setting and schedules a timer that runs a bundle request each interval. Each run creates and
 * disposes its own ProcessarBundle. If the timer cannot be set up, one request runs at once and
 * nothing repeats. Start and stop are logged.
 */
using System;
using System.ComponentModel;
using System.ServiceProcess;

using Schedule;

using SmartRNDS.Library;



namespace SmartRnds.Service
{
    public class Service1 : ServiceBase
    {
        private System.ComponentModel.IContainer components = null;

        public Service1()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            Util.Instance.GravarLog("Serviço Iniciado","","");

            int minute = 0;
            try
            {
                // A value that fails to parse, such as "abc", lands in the catch and falls back to
                // 10 minutes.
                minute =  int.Parse(Util.Instance.F_Busca_ini("RNDS", "INTERVALO", "10")); 
            }
            catch(Exception e)
            {
                // Re-reads the setting with an empty default so the log shows the raw invalid
                // text.
                Util.Instance.GravarLog("","Smart.ini [RNDS] INTERVALO=" + Util.Instance.F_Busca_ini("RNDS", "INTERVALO", "") + " Valor é inválido " + e.Message,"");
                minute = 10;
            }

            try
            {
                ScheduleTimer timer = new ScheduleTimer();
                timer.Elapsed += new ScheduledEventHandler(Request);
                // Schedules from the current time; with minute 10, Request fires every 10 minutes.
                timer.AddEvent(new SimpleInterval(System.DateTime.Now, TimeSpan.FromMinutes(minute)));
                timer.Start();
            }
            catch (Exception ex)
            {
                Util.Instance.GravarLog("", "Erro: ScheduleTimer ", ex.Message);

                // Runs a single request synchronously as a fallback.
                Request(new Object(), new ScheduledEventArgs(DateTime.Now));
            }
        }

        protected override void OnStop()
        {
            Util.Instance.GravarLog("Serviço parado OnStop", "", "");
        }

        private void Request(Object sender, ScheduledEventArgs e)
        {
            // A fresh instance per tick, disposed when the run ends.
            using (SmartRNDS.Library.ProcessarBundle processarBundle = new ProcessarBundle())
            {
                processarBundle.RequestBundle();
            }
        }

        #region DEBUG MODE TEST

            /// <summary>
            /// Runs request, retrieve and response once, in that order, each on a new instance.
            /// </summary>
            public void Debug()
            {
                ProcessarBundle _processarBundle = new ProcessarBundle();
                _processarBundle.RequestBundle();

                _processarBundle = new ProcessarBundle();
                _processarBundle.RetrieveBundle();

                _processarBundle = new ProcessarBundle();
                _processarBundle.ResponseBundle();
            }

        #endregion



        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
        }
    }
}

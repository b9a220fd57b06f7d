// STAND-IN for the Welririx batch manager server, which is not part of this project. It runs
// an enqueued schedule's task at once on a thread of the site's process, and starts scheduled
// runs once their start time has passed while the site runs (Start, from Global.asax). The
// schedule states it sets (TaskStatus, LastInvocationStatus) are stored with the schedule.
using System;
using System.Data;
using System.Threading;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Logging;

namespace Welririx.Core.BatchProcessing
{
    public static class BatchManagerProxy
    {
        private static Timer s_objTimer;

        /// <summary>
        /// Looks for due schedules every few seconds.
        /// </summary>
        public static void Start()
        {
            s_objTimer = new Timer(o => RunDueSchedules(), null, 5000, 5000);
        }

        public static Result EnqueueWelririxBatchTask(BatchSchedule p_objSchedule)
        {
            if (BatchSchedule.ChangeStatus(p_objSchedule.BatchScheduleKey, BatchTaskStatus.Waiting, BatchTaskLastInvocationStatus.None, BatchTaskStatus.Dormant))
                ThreadPool.QueueUserWorkItem(o => RunTask(p_objSchedule.BatchScheduleKey, BatchTaskStatus.Waiting));
            return Result.Success;
        }

        public static void RunDueSchedules()
        {
            try
            {
                foreach (DataRow l_objRow in Db.Query("SELECT BatchScheduleKey FROM BatchSchedule WHERE LastInvocationStatus = 0 AND TaskStatus = @p0 " +
                                                  "AND StartingDate <= @p1", BatchTaskStatus.Dormant, DateTime.Now).Rows)
                    RunTask(Converter.CastToInt(l_objRow[0]), BatchTaskStatus.Dormant);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Batch manager: " + e.Message);
            }
        }

        /// <summary>
        /// Runs the task that the schedule's moniker names, unless the schedule has left that status (cancelled, or taken by another run).
        /// </summary>
        public static void RunTask(int p_iScheduleKey, BatchTaskStatus p_eFrom)
        {
            if (!BatchSchedule.ChangeStatus(p_iScheduleKey, BatchTaskStatus.Running, BatchTaskLastInvocationStatus.None, p_eFrom)) return;
            BatchTaskLastInvocationStatus l_eStatus;
            try
            {
                BatchSchedule l_objSchedule = BatchSchedule.Load(p_iScheduleKey);
                IWelririxBatchTask l_objTask = (IWelririxBatchTask)Activator.CreateInstance(typeof(BatchManagerProxy).Assembly.GetType(l_objSchedule.Task.Moniker, true));
                l_eStatus = l_objTask.Run(l_objSchedule);
            }
            catch (Exception e)
            {
                BatchLog.Write(p_iScheduleKey, "The task failed: " + e.Message);
                l_eStatus = BatchTaskLastInvocationStatus.UnhandledException;
            }
            BatchSchedule.ChangeStatus(p_iScheduleKey, BatchTaskStatus.Dormant, l_eStatus, BatchTaskStatus.Running, BatchTaskStatus.HaltRequested);
        }
    }
}

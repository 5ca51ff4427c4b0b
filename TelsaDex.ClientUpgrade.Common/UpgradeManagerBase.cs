/*
 * Runs a list of upgrade tasks one after another, starting on a thread-pool thread, and folds
 * their progress into one weighted percentage. Each task starts only after the previous one raises
 * TaskCompleted. The manager attaches to the current task's events before starting it and detaches
 * when it completes, then waits TaskInterval milliseconds and moves on. A completion with
 * Cancelled set, which the tasks here also use for errors, ends the run through UpgradeCompleted,
 * and passing the last task ends it as a success.
 */
using TelsaDex.ClientUpgrade.Contract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace TelsaDex.ClientUpgrade.Common
{
    public class UpgradeManagerBase : IUpgradeManager
    {
        private IUpgradeTask curTask;
        public int TaskInterval { get; set; } = 500;

        public object TaskContext { get; set; }

        public event System.EventHandler<TaskCompletedEventArgs> TaskCompleted;

        public event System.EventHandler<TaskProgressChangedEventArgs> TaskProgressChanged;

        public event EventHandler<UpgradeCompletedEventArgs> UpgradeCompleted;

        public event System.EventHandler<UpgradeProgressChangedEventArgs> UpgradeProgressChanged;

        public event System.EventHandler<IUpgradeTask> NextTaskIsAboutToStart;

        /// <summary>
        /// Each task paired with its weight. Total progress reaches 100 only when the weights sum
        /// to 1.
        /// </summary>
        List<Tuple<IUpgradeTask, double>> tasks = new List<Tuple<IUpgradeTask, double>>();

        public void CancelAsync()
        {
            if (curTask != null && curTask.CanCancelAsync)
            {
                curTask.CancelAsync();
            }
        }

        public virtual void Initialize()
        {
        }

        public void AddTask(IUpgradeTask task, double ratio)
        {
            this.tasks.Add(new Tuple<IUpgradeTask, double>(task, ratio));
        }


        public void StartAsync(int dueTime = 500)
        {
            // Returns at once, and the tasks begin on a thread-pool thread after dueTime
            // milliseconds.
            ThreadPool.QueueUserWorkItem(this.Start, dueTime);
        }

        private void Start(object state)
        {
            int dueTime = 0;
            try
            {
                // A state that cannot be converted leaves dueTime at 0, so the run starts without
                // waiting.
                dueTime = Convert.ToInt32(state);
            }
            catch
            {
            }

            if (dueTime > 0)
            {
                Thread.Sleep(dueTime);
            }

            RunNextTask();
        }


        private void RunNextTask()
        {
            // With no tasks nothing is raised, not even UpgradeCompleted.
            if (this.tasks.Count == 0)
            {
                return;
            }

            if (curTask == null)
            {
                curTask = this.tasks[0].Item1;
            }
            else
            {
                // Finds the next task from the current one's position. Past the last one, the
                // upgrade is reported as complete with no error.
                var prevTaskIdx = this.tasks.FindIndex(r => r.Item1 == this.curTask);
                var curTaskIndex = prevTaskIdx + 1;
                if (curTaskIndex == this.tasks.Count)
                {
                    this.UpgradeCompleted?.Invoke(this,
                        new UpgradeCompletedEventArgs(null, false, null));
                    return;
                }
                else
                {
                    this.curTask = this.tasks[curTaskIndex].Item1;
                }
            }

            // Handlers are attached before StartAsync because some tasks raise TaskCompleted
            // before StartAsync returns. In that case the next task starts from inside this call.
            this.curTask.TaskCompleted += this.Task_TaskCompleted;
            this.curTask.TaskProgressChanged += this.Task_TaskProgressChanged;
            this.NextTaskIsAboutToStart?.Invoke(this, curTask);
            this.curTask.StartAsync();
        }


        private void Task_TaskProgressChanged(object sender, TaskProgressChangedEventArgs e)
        {
            this.TaskProgressChanged?.Invoke(this, e);

            int idx = this.tasks.FindIndex(r => r.Item1 == this.curTask);
            double totalProgress = 0;

            for (int i = 0; i < idx; i++)
            {
                totalProgress += this.tasks[i].Item2 * 100;
            }

            // Earlier tasks count in full and the current one by its share. E.g. with weights 0.2,
            // 0.5 and 0.3 and the second task at 40%, this gives 20 + 40 × 0.5 = 40, truncated to
            // an int.
            totalProgress += e.ProgressPercentage * this.tasks[idx].Item2;
            this.UpgradeProgressChanged?.Invoke(this, new UpgradeProgressChangedEventArgs((int)totalProgress, e.Task));
        }

        private void Task_TaskCompleted(object sender, TaskCompletedEventArgs e)
        {
            this.TaskCompleted?.Invoke(this, e);
            // Detaching first keeps late events from the finished task out of the progress sum for
            // the next one.
            this.curTask.TaskCompleted -= this.Task_TaskCompleted;
            this.curTask.TaskProgressChanged -= this.Task_TaskProgressChanged;

            if (e.Cancelled)
            {
                this.UpgradeCompleted?.Invoke(this, new UpgradeCompletedEventArgs(e.Error, e.Cancelled,null));
                return;
            }
            // Sleeps on whichever thread raised the completion before starting the next task.
            Thread.Sleep(this.TaskInterval);
            RunNextTask();
        }

        public void Dispose()
        {
            this.tasks.ForEach(r => r.Item1?.Dispose());
        }
    }
}

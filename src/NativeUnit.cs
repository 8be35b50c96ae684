/*
 * Clears the local notifications through NativeManager and reschedules ones for the player's
 * pending build, research and training jobs. Each Update clears first and adds new notifications
 * only while CurNewerTask is 0, so at any other value none stay scheduled.
 */
using Core;
using System.Linq;
using System.Collections.Generic;
using Data.Classes;
using Data;

public static class NativeUnit
{
	public static void Update()
	{
        NativeManager.clearLocacleNotification();
        if (GameData.gameData.userData.CurNewerTask == 0)
        {
            System.TimeSpan temp = new System.TimeSpan(0);
            List<JobData> ListData = GameData.gameData.userData.BuildJobs.Values.ToList();
            // Sorted by ascending JobID, the order the jobs were queued in, before the delays are added up.
            ListData.Sort((JobData a, JobData b) => { return a.JobID - b.JobID; });
            foreach (JobData job in ListData)
            {
                // Delays add up within a category: jobs with 60 s and 30 s left get notifications
                // at 70 and 100, the running sum plus 10, truncated to whole seconds. Jobs with no
                // time left are skipped and add nothing to the sum.
                System.TimeSpan time = TimeUtil.getTimeRemaining(job.ETime);
                if (time.TotalMilliseconds > 0)
                {
                    temp += time;
                    NativeManager.addLocacleNotification((int)(temp.TotalSeconds + 10), "Your construction " + job.ObjName + " has complete.");
                }
            }
            
            // The running total restarts for each category, so the three queues are timed
            // independently.
            temp = new System.TimeSpan(0);
            ListData = GameData.gameData.userData.TechJobs.Values.ToList();
            ListData.Sort((JobData a, JobData b) => { return a.JobID - b.JobID; });
            foreach (JobData job in ListData)
            {
                System.TimeSpan time = TimeUtil.getTimeRemaining(job.ETime);
                if (time.TotalMilliseconds > 0)
                {
                    temp += time;
                    NativeManager.addLocacleNotification((int)(temp.TotalSeconds + 10), "Your research " + job.ObjName + " has complete.");
                }
            }
            
            temp = new System.TimeSpan(0);
            ListData = GameData.gameData.userData.SoldierJobs.Values.ToList();
            ListData.Sort((JobData a, JobData b) => { return a.JobID - b.JobID; });
            foreach (JobData job in ListData)
            {
                System.TimeSpan time = TimeUtil.getTimeRemaining(job.ETime);
                if (time.TotalMilliseconds > 0)
                {
                    temp += time;
                    NativeManager.addLocacleNotification((int)(temp.TotalSeconds + 10), " Your unit training " + job.ObjName + " has complete.");
                }
            }
        }
	}
}

// Stand-in for Microsoft.WindowsAzure.Jobs, which no registry serves: the host hands each message of an
// Azure Storage queue to the public static method whose [QueueInput] parameter is named after the queue.
using Azure.Storage.Queues;
using System;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Microsoft.WindowsAzure.Jobs
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public class QueueInputAttribute : Attribute { }

    public class JobHost
    {
        public void RunAndBlock()
        {
            string cnStr = ConfigurationManager.ConnectionStrings["AzureJobsData"].ConnectionString;
            var jobs = Assembly.GetEntryAssembly().GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .SelectMany(m => m.GetParameters().Where(p => p.IsDefined(typeof(QueueInputAttribute)))
                    .Select(p => (m, queue: new QueueClient(cnStr, p.Name))))
                .ToList();
            jobs.ForEach(j => j.queue.CreateIfNotExists());
            while (true)
            {
                foreach (var (m, queue) in jobs)
                    foreach (var msg in queue.ReceiveMessages(32).Value)
                    {
                        try { m.Invoke(null, new object[] { msg.Body.ToString() }); }
                        catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
                        queue.DeleteMessage(msg.MessageId, msg.PopReceipt);
                    }
                Thread.Sleep(1000);
            }
        }
    }
}

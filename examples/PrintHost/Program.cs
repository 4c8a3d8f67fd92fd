// The start: does the shell's part and no more. It creates the CAB root work item with the services the
// printing module asks for, then runs the job named on the command line through the module's public classes.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Practices.CompositeUI;

namespace PrintHost
{
    public static class Program
    {
        private sealed class Job
        {
            public string Usage;
            public Func<WorkItem, string[], int> Run;
        }

        private static readonly SortedDictionary<string, Job> Jobs = new SortedDictionary<string, Job>(StringComparer.OrdinalIgnoreCase)
        {
        };

        public static int Main(string[] args)
        {
            WorkItem root = CreateRootWorkItem();
            Job job;
            if (args.Length == 0 || !Jobs.TryGetValue(args[0], out job))
            {
                if (args.Length > 0)
                {
                    Console.WriteLine("Unknown job: " + args[0]);
                }

                PrintJobList();
                return args.Length == 0 ? 0 : 1;
            }

            return job.Run(root, args);
        }

        private static WorkItem CreateRootWorkItem()
        {
            var root = new WorkItem();
            return root;
        }

        private static void PrintJobList()
        {
            Console.WriteLine("usage: PrintHost <job> [arguments]");
            Console.WriteLine("jobs:");
            foreach (KeyValuePair<string, Job> entry in Jobs)
            {
                Console.WriteLine("  " + entry.Key + " " + entry.Value.Usage);
            }

            if (Jobs.Count == 0)
            {
                Console.WriteLine("  (none yet)");
            }
        }
    }
}

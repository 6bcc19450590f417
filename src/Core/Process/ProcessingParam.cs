/*
 * Groups a communicator, a next-process name and an arguments container in public fields so they
 * are passed together.
 */
using UnityEngine;
using Core.DependencyInjection;
using Core.Command.Communication;

namespace Core.Process
{
    public class ProcessingParam
    {
        public Communicator communicator;
        public string nextProcess;
        public ArgumentsContainer args;
    }
}

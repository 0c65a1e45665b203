using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    /// <summary>
    /// An ordered list of sync steps for one server (or none). The steps are made when the process
    /// is made, so their progress weights are known before anything runs; the run stops at the
    /// first step that fails.
    /// </summary>
    public sealed class SyncProcess
    {
        private readonly Wrapper _wrapper;
        private readonly SyncLoggerCollection _logger;

        public string Name { get; }

        public ImmutableArray<SyncStep> Steps { get; }

        public SyncProcess(Wrapper wrapper, string name, SyncLoggerCollection logger, params Func<SyncLoggerCollection, SyncStep>[] steps)
        {
            _wrapper = wrapper;
            Name = name;
            _logger = logger;
            Steps = steps.Select(f => f(logger)).ToImmutableArray();
        }

        public async Task<SyncProcessResult> RunAsync(SyncProcessCancellation cancellation, BaseSyncDiagnostics diag)
        {
            diag.AddChild(out SyncProcessDiagnostics diag_process);
            diag_process.Title = Name;

            var result = new SyncProcessResult { ResultStatus = SyncProcessResultStatus.Success };
            using (diag_process.TrackNetTime())
            {
                _logger.Reset();
                foreach (var step in Steps)
                {
                    if (cancellation.IsCancelled())
                    {
                        result = new SyncProcessResult { ResultStatus = SyncProcessResultStatus.Skipped };
                        break;
                    }

                    diag_process.AddChild(out SyncStepDiagnostics diag_step);
                    diag_step.Title = step.Title;
                    SyncStepResult step_result;
                    using (diag_step.TrackNetTime())
                    {
                        step_result = await step.RunAsync(cancellation, diag_step);
                    }
                    diag_step.ResultStatus = step_result.ResultStatus;

                    if (step_result.ResultStatus == SyncStepResultStatus.Failure)
                    {
                        result = new SyncProcessResult
                        {
                            ResultStatus = SyncProcessResultStatus.Failure,
                            FailureMessage = $"{step.Title}: {step_result.DetailedStatus}" + (string.IsNullOrEmpty(step_result.Message) ? string.Empty : $" ({step_result.Message})"),
                        };
                        break;
                    }
                }
                _logger.Finish();
            }

            diag_process.ResultStatus = result.ResultStatus;
            return result;
        }
    }
}

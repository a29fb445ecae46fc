/*
 * Supplies the three planning stages as delegates in the shape the planner's RunAllFactories
 * takes. Each stage waits 100 ms and returns its input unchanged with a success flag of true.
 */
using System.Threading.Tasks;

using ElvoLia;

namespace TicketProcessing;

internal class PlanStageRunner
{
	private readonly IProcessingClient processingClient;

	internal PlanStageRunner(IProcessingClient client)
	{
		processingClient = client;
	}

	internal async Task<(PlannerProcessData, bool)> RunStageOneAsync(PlannerProcessData data)
	{
		await Task.Delay(100);
		return (data, true);
	}

	internal async Task<(PlannerProcessData, bool)> RunStageTwoAsync(PlannerProcessData data)
	{
		await Task.Delay(100);
		return (data, true);
	}

	internal async Task<(PlannerProcessData, bool)> RunStageThreeAsync(PlannerProcessData data)
	{
		await Task.Delay(100);
		return (data, true);
	}
}

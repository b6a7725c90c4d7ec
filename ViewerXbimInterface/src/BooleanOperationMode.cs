/*
 * Three byte-backed modes for boolean operations: multiple, multiple with individual fallback, or
 * individual.
 */
namespace ViewerXbimInterface
{
	public enum BooleanOperationMode : byte
	{

		Multiple,

		MultipleWithIndividualFallback,

		Individual
	}
}

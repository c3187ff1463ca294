// Stand-in for the outside TIF connector: only its start and end are called, so it marks its state.
namespace cz.belletix.isor.Utils
{
	public static class TIFConnector
	{
		public static bool Started { get; private set; }

		public static void InitTIFConnector()
		{
			Started = true;
		}

		public static void DestroyTIFConnector()
		{
			Started = false;
		}
	}
}

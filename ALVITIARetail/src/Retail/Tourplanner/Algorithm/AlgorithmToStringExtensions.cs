/*
 * Two immutable value pairs for per-starting-point and per-shop results: kilometres with days
 * needed, and an optional day number with an optional position in the tour. A null shop field
 * means no value, and the constructors only copy their arguments.
 */
namespace ALVITIA.Retail.Tourplanner.Algorithm
{
    public readonly struct AlgorithmResultOfStartingpoint
    {
        public readonly double ResultKilometer;
        public readonly double ResultDayCountNeeded;

        public AlgorithmResultOfStartingpoint( double result_kilometer, double result_day_count_needed )
        {
            ResultKilometer = result_kilometer;
            ResultDayCountNeeded = result_day_count_needed;
        }
    }

    public readonly struct AlgorithmResultOfShop
    {
        public readonly int? ResultDaynumber;
        public readonly int? ResultOrderInTour;

        public AlgorithmResultOfShop( int? result_daynumber, int? result_order_in_tour )
        {
            ResultDaynumber = result_daynumber;
            ResultOrderInTour = result_order_in_tour;
        }
    }
}

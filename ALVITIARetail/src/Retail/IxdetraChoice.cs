/*
 * Pairs a slot index in a coded choice source with its display text; From builds one.
 */
namespace ALVITIA.Retail
{
    public class IxdetraChoice
    {
        public int Index { get; set; }
        public string Text { get; set; }
        public static IxdetraChoice From(int index, string text)
        {
            return new IxdetraChoice()
            {
                Index = index,
                Text = text
            };
        }
    }
}

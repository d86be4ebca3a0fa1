/*
 * Holds a zero-based index and shows it as a one-based number.
 */
namespace JalroLio
{
    public class BaseItemInReceiver
    {
        public int Idx;

        public String Number => (Idx + 1).ToString();
    }
}

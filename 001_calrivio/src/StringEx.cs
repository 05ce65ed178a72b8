/*
 * Formats a composite string through one shared StringBuilder, growing its capacity to an
 * estimated output length before each AppendFormat call.
 */
using System.Text;

public class StringEx
{
    static StringBuilder sb = new StringBuilder();

    public static string Format(string format, params object[] args)
    {
        // A null format or args array skips formatting and returns format unchanged.
        if (format == null || args == null) { return format; }

        int totalLength = format.Length;
        // The estimate adds each string's length, 16 per int, double or float, and 8 otherwise;
        // for example, "{0}" with 5 gives 3+16=19.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] is string) totalLength += (args[i] as string).Length;
            else if (args[i] is int) totalLength += 16;
            else if (args[i] is double) totalLength += 16;
            else if (args[i] is float) totalLength += 16;
            else totalLength += 8;
        }

        if (totalLength > sb.Capacity)
            sb.Capacity = totalLength;

        // Resetting the length empties the builder and keeps its capacity for reuse.
        sb.Length = 0;
        sb.AppendFormat(format, args);
        return sb.ToString();
    }
}

/*
 * Splits a template call such as Zeile(0) into its name and its arguments.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Funcs
{
    internal static class FunctionParser
    {
        public static ParsedFunction Parse(string text)
        {
            // The first '(' and the last ')' bound the argument text, so inner parentheses stay
            // part of it. For Datum(1, 'yyyy') the name is Datum and the argument text is 1,
            // 'yyyy'. Text lacking either parenthesis returns null.
            var start = text.IndexOf("(", System.StringComparison.InvariantCulture);
            var end = text.LastIndexOf(")", System.StringComparison.InvariantCulture);
            if (start == -1 || end == -1)
                return null;

            var argsText = text.Substring(start + 1, end - 1 - start).Trim();
            return new ParsedFunction(text.Substring(0, start), ParseParameter(argsText));
        }

        private static Argument[] ParseParameter(string argsText)
        {
            if (argsText.Length == 0)
                return new Argument[0];

            // Splitting on every comma means no argument can contain a comma, even between
            // apostrophes.
            var toParse = argsText.Split(',');
            var parameter = new Argument[toParse.Length];
            for (var i = 0; i < toParse.Length; i++)
            {
                parameter[i] = new Argument(toParse[i]);
            }
            return parameter;
        }
    }
}

/*
 * Template function returning Date shifted by the first argument in days and formatted with the
 * second as a .NET date pattern. For example, 1 and dd.MM.yyyy give the day after Date. Date
 * defaults to the creation time.
 */
using System;
using RenraNex.QrZahlteilScanner.WinUi.Properties;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Funcs
{
    internal class Datum 
        : IFunction
    {
        public string Name { get; } = Resources.XmlFunctionNameDate;

        public string Eval(string text, Argument[] args)
        {
            return Eval(args);
        }

        public string Eval(Argument[] args)
        {
            int addDays = int.Parse(args[0].Value);
            var format = args[1].Value;

            return Date
                .AddDays(addDays)
                .ToString(format);
        }

        public DateTime Date { get; set; } = DateTime.Now;
    }
}

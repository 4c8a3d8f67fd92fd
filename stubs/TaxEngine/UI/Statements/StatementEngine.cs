// Stands in for the product's tax UI: the statement engine over the loaded return's statements.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Shared;
using LiteFixedPage = MELRILIX.Print.FxControlLibrary.Lite.Model.FixedPage;
using LiteTextBlock = MELRILIX.Print.FxControlLibrary.Lite.Model.TextBlock;
using LoadedReturn = MELRILIX.Tax.Library.ServerRuntime.Return;

namespace MELRILIX.Tax.UI.Statements
{
    /// <summary>
    /// Statement pages are letter-size Lite pages of at most 60 Courier lines: a heading with the
    /// client, year and statement number, the form and title, then each line with its amount and
    /// the total.
    /// </summary>
    public class StatementEngine : IStatementEngine, IDisposable
    {
        private const int LinesPerPage = 60;
        private const int Columns = 78;

        private readonly Dictionary<string, List<Element>> _laidOut = new Dictionary<string, List<Element>>();
        private LoadedReturn _return;

        public void Init(IReturn taxReturn)
        {
            _return = (LoadedReturn)taxReturn;
            _laidOut.Clear();
        }

        public int GetStatementCount(List<IUIStatementInfo> statementInfos, bool includeOverflow, int startStatementNumber, bool forPrint, GSetPackage gSetOverrides)
        {
            int count = 0;
            foreach (IUIStatementInfo info in statementInfos)
            {
                List<StatementRecord> statements = Find(info);
                info.IsLandscape = statements.Any(s => s.Landscape);
                count += statements.Count;
            }

            return count;
        }

        public bool IsStatementCached(IUIStatementInfo statementInfo)
        {
            return _laidOut.ContainsKey(Key(statementInfo));
        }

        public List<Element> ProcessStatementForPrint(IList<IUIStatementInfo> statementInfos, bool oneStatementPerPage)
        {
            var pages = new List<Element>();
            foreach (IUIStatementInfo info in statementInfos)
            {
                List<Element> infoPages = LayOut(Find(info), info.StartStatementNumber, oneStatementPerPage);
                _laidOut[Key(info)] = infoPages;
                pages.AddRange(infoPages);
            }

            return pages;
        }

        /// <summary>Lays out the form's statement of that number (the form's statements count from 1).</summary>
        public void ProcessStatementForPrint(int formNumber, int statementNumber, bool includeOverflow, bool oneStatementPerPage, bool forPrint)
        {
            List<StatementRecord> statements = _return.Statements.Where(s => s.FormNumber == formNumber).Skip(statementNumber - 1).Take(1).ToList();
            _laidOut[formNumber + "|" + statementNumber] = LayOut(statements, statementNumber, oneStatementPerPage);
        }

        public void Dispose()
        {
            _laidOut.Clear();
        }

        private List<StatementRecord> Find(IUIStatementInfo info)
        {
            return _return.Statements.Where(s => s.FormNumber == info.FormNumber && (!info.SetEntity || (s.Entity == info.Entity && s.Sheet == info.Sheet))).ToList();
        }

        private static string Key(IUIStatementInfo info)
        {
            return string.Join("|", info.FormNumber, info.SetEntity ? info.Entity : 0, info.SetEntity ? info.Sheet : 0);
        }

        private List<Element> LayOut(List<StatementRecord> statements, int firstNumber, bool oneStatementPerPage)
        {
            var pages = new List<Element>();
            LiteFixedPage page = null;
            int line = 0;
            int number = firstNumber;
            foreach (StatementRecord statement in statements)
            {
                List<string> text = StatementLines(statement, number++);
                if (page == null || oneStatementPerPage || line + text.Count > LinesPerPage)
                {
                    page = new LiteFixedPage { Name = "Statement " + (number - 1), Width = 816, Height = 1056 };
                    pages.Add(page);
                    line = 0;
                }

                foreach (string textLine in text)
                {
                    page.Children.Add(new LiteTextBlock
                    {
                        Text = textLine,
                        Left = 48,
                        Top = 48 + line * 14.5,
                        Width = 720,
                        Height = 14.5,
                        FontType = "MELRILIXCourier10",
                        CustomFontSize = 12
                    });
                    line++;
                }

                line++;
            }

            return pages;
        }

        private List<string> StatementLines(StatementRecord statement, int number)
        {
            TaxSystemInfo info = _return.TaxSystem.Info;
            CatalogForm form = info.FindForm((ushort)statement.FormNumber);
            string heading = _return.GetClientID() + "  " + info.Year.ToString(CultureInfo.InvariantCulture);
            string label = "Statement " + number.ToString(CultureInfo.InvariantCulture);
            var lines = new List<string>
            {
                heading + label.PadLeft(Columns - heading.Length),
                (form == null ? string.Empty : form.MenuName) + (string.IsNullOrEmpty(statement.Title) ? string.Empty : " - " + statement.Title),
                string.Empty
            };

            double total = 0;
            foreach (Tuple<string, string> entry in statement.Lines)
            {
                double amount;
                double.TryParse(entry.Item2, NumberStyles.Any, CultureInfo.InvariantCulture, out amount);
                total += amount;
                lines.Add(AmountLine(entry.Item1, amount));
            }

            lines.Add(AmountLine("Total", total));
            return lines;
        }

        private static string AmountLine(string description, double amount)
        {
            string text = amount.ToString("#,##0", CultureInfo.InvariantCulture);
            string left = description.Length > Columns - 16 ? description.Substring(0, Columns - 16) : description;
            return left + " " + new string('.', Columns - 2 - left.Length - text.Length) + " " + text;
        }
    }

    public static class StatementEngineProvider
    {
        private static readonly ConditionalWeakTable<IReturn, StatementEngine> Engines = new ConditionalWeakTable<IReturn, StatementEngine>();

        /// <summary>The return's statement engine, created on first use.</summary>
        public static IStatementEngine GetStatementEngine(IReturn taxReturn)
        {
            return Engines.GetValue(taxReturn, r =>
            {
                var engine = new StatementEngine();
                engine.Init(r);
                return engine;
            });
        }
    }
}

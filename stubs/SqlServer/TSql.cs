// SQL Server stand-in over SQLite: turns the T-SQL that the project sends into SQL that SQLite runs.
// Only what the project's SQL uses is translated; everything else is passed on as it is.
using System.Text.RegularExpressions;

namespace SqlServer
{
    static class TSql
    {
        const string Literal = "'(?:[^']|'')*'";

        /// <summary>
        /// Translates one command text. String literals are never changed.
        /// </summary>
        public static string Translate(string pSql)
        {
            // Table hints: WITH (NOLOCK) and the older (NOLOCK) are dropped.
            pSql = Replace(pSql, @"(\bWITH\s*)?\(\s*NOLOCK\s*\)", m => "");
            pSql = Replace(pSql, @"\bISNULL\s*\(", m => "IFNULL(");
            // CONVERT(VARCHAR[(n)], x, 120) is the text yyyy-mm-dd hh:mi:ss (its first n characters), the form dates are stored in.
            pSql = Replace(pSql, @"\bCONVERT\s*\(\s*N?VARCHAR\s*(\(\s*(\d+)\s*\))?\s*,\s*([^,()]+?)\s*,\s*120\s*\)",
                           m => "substr(strftime('%Y-%m-%d %H:%M:%S'," + m.Groups[3].Value + "),1," + (m.Groups[2].Success ? m.Groups[2].Value : "30") + ")");
            // An aggregate of the outer query inside a subquery (...=MAX(C.ContactID)) needs its own SELECT in SQLite.
            pSql = Replace(pSql, @"=\s*(MAX\s*\([^()]*\))", m => "=(SELECT " + m.Groups[1].Value + ")");
            // String concatenation: + beside a string literal.
            pSql = Replace(pSql, @"(?<='\s*)\+|\+(?=\s*')", m => "||");
            // A number run into the next word (CashUpNumber=5AND) is split as SQL Server does.
            pSql = Replace(pSql, @"(?<![\w@$.])\d+(?=[A-Za-z_])", m => m.Value + " ");
            // (SELECT x FROM ... FOR XML PATH('')) joins the subquery's values into one text, in the subquery's order.
            Match _xml;
            while ((_xml = Find(pSql, @"\s*\bFOR\s+XML\s+PATH\s*\(\s*''\s*\)\s*\)")) != null)
            {
                int _open = _xml.Index;
                while (pSql[--_open] != '(' || End(pSql, _open + 1) != _xml.Index + _xml.Length - 1) { }
                Match _select = Regex.Match(pSql.Substring(_open + 1, _xml.Index - _open - 1), @"^\s*SELECT\s+(.+?)\s+FROM\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                pSql = pSql.Substring(0, _open) + "(SELECT group_concat(XmlPath, '') FROM (SELECT " + _select.Groups[1].Value + " AS XmlPath FROM " + _select.Groups[2].Value + "))"
                       + pSql.Substring(_xml.Index + _xml.Length);
            }
            // SELECT TOP n ... becomes SELECT ... LIMIT n, at the end of the same (sub)query.
            Match _top;
            while ((_top = Find(pSql, @"\bTOP\s+(\d+)\s*")) != null)
            {
                int _end = End(pSql, _top.Index);
                pSql = pSql.Substring(0, _top.Index) + pSql.Substring(_top.Index + _top.Length, _end - _top.Index - _top.Length) +
                       " LIMIT " + _top.Groups[1].Value + pSql.Substring(_end);
            }
            return pSql;
        }

        /// <summary>
        /// The index where the (sub)query holding pStart ends: its unmatched ')', a ';' at its own level, or the end.
        /// </summary>
        public static int End(string pSql, int pStart)
        {
            int _depth = 0;
            for (int i = pStart; i < pSql.Length; i++)
            {
                char _c = pSql[i];
                if (_c == '\'')
                {
                    i = pSql.IndexOf('\'', i + 1);
                    if (i < 0)
                    {
                        break;
                    }
                }
                else if (_c == '(')
                {
                    _depth++;
                }
                else if ((_c == ')' && _depth-- == 0) || (_c == ';' && _depth == 0))
                {
                    return i;
                }
            }
            return pSql.Length;
        }

        static string Replace(string pSql, string pPattern, MatchEvaluator pWith)
        {
            return Regex.Replace(pSql, Literal + "|" + pPattern, m => m.Value.StartsWith("'") ? m.Value : pWith(m), RegexOptions.IgnoreCase);
        }

        static Match Find(string pSql, string pPattern)
        {
            foreach (Match m in Regex.Matches(pSql, Literal + "|" + pPattern, RegexOptions.IgnoreCase))
            {
                if (!m.Value.StartsWith("'"))
                {
                    return m;
                }
            }
            return null;
        }
    }
}

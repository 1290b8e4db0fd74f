/*
 * Carries a summary value together with the format pattern, operation name and delimiter used to
 * show it for a node. The summary item goes to the SummaryEventArgs base; the node and the raw
 * SummaryValue are read-only. The pattern, name and delimiter start from the constructor and may
 * be replaced by a handler. FormattedValue starts null and holds text only once a handler sets it.
 */
using QuataVik.FlexibleTreeView.Summary;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView {
    public class FormatSummaryValueEventArgs : SummaryEventArgs {
        #region Private Variables

        private Node pNode;
        private string pFormatPattern;
        private object pSummaryValue;
        private string pFormattedValue;
        private string pOperationName;
        private string pOperationDelimiter;

        #endregion

        #region Constructors

        /// <summary>
        /// The parameter order differs from the field order: pSummaryValue comes last, after the
        /// operation name and delimiter, so callers must pass it in that position.
        /// </summary>
        public FormatSummaryValueEventArgs(ISummaryItem pSummaryItem, Node pNode, string pFormatPattern, string pOperationName, string pOperationDelimiter, object pSummaryValue) : base(pSummaryItem) {
            this.pNode = pNode;
            this.pSummaryValue = pSummaryValue;
            this.pFormatPattern = pFormatPattern;
            this.pOperationName = pOperationName;
            this.pOperationDelimiter = pOperationDelimiter;
        }

        #endregion

        #region Properties

        public Node Node {
            get { return pNode; }
        }

        public string FormatPattern {
            get { return pFormatPattern; }
            set { pFormatPattern = value; }
        }

        public object SummaryValue {
            get { return pSummaryValue; }
        }

        public string FormattedValue {
            get { return pFormattedValue; }
            set { pFormattedValue = value; }
        }

        /// <summary>
        /// Nome dell'operazione da mostrare, il cui valore è calcolato (es. Moda, Media, Conta)
        /// </summary>
        public string OperationName {
            get { return pOperationName; }
            set { pOperationName = value; }
        }

        /// <summary>
        /// Carattere di delimitazione dell'operazione
        /// </summary>
        public string OperationDelimiter {
            get { return pOperationDelimiter; }
            set { pOperationDelimiter = value; }
        }

        #endregion

    }
}

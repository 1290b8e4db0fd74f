/*
 * Holds two nodes, a sort order and lists of node controls for each sort order, all read-only to
 * handlers; only CompareResult can be written back. Initialize sets all five values at once, so
 * one instance can be reused for many comparisons. PrivateSetNode1 and PrivateSetNode2 change only
 * the nodes and leave the order, the result and the lists as they were.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView {

    using NodeControls;

    public class NodeCompareEventArgs : EventArgs {
        private Node pNode1;
        private Node pNode2;
        private SortOrder pSortOrder;
        private eCompareResult pCompareResult;
        /// <summary>
        /// Sort order to node controls; which keys are present, and whether the map is null,
        /// depends only on what the caller passes to Initialize.
        /// </summary>
        private Dictionary<SortOrder, List<NodeControl>> pNodeControls;

        // Nodo 1
        public Node Node1 {
            get { return pNode1; }
        }
        internal void PrivateSetNode1(Node p) {
            pNode1 = p;
        }

        // Nodo 2
        public Node Node2 {
            get { return pNode2; }
        }
        internal void PrivateSetNode2(Node p) {
            pNode2 = p;
        }

        public SortOrder SortOrder {
            get { return pSortOrder; }
        }

        // Risultato della comparazione
        public eCompareResult CompareResult {
            get { return pCompareResult; }
            set { pCompareResult = value; }
        }

        // Informazioni aggiuntive, dove per ascendente e discendente si intendono i rispettivi ordinamenti
        public Dictionary<SortOrder, List<NodeControl>> NodeControls {
            get { return pNodeControls; }
        }

        /// <summary>
        /// The eCompareResult argument is the starting result a handler sees and may overwrite
        /// through CompareResult.
        /// </summary>
        internal void Initialize(Node node1, Node node2, SortOrder sortOrder, eCompareResult eCompareResult, Dictionary<SortOrder, List<NodeControl>> nodeControls) {
            pNode1 = node1;
            pNode2 = node2;
            pSortOrder = sortOrder;
            pCompareResult = eCompareResult;
            pNodeControls = nodeControls;
        }
    }

}

/*
 * Parses recipe strings such as "2*Wood,Stone->Plank" into input and output lists of (item name,
 * amount) pairs, and checks whether a set of available item names covers the inputs.
 * ProductionProcessList splits a ';'-separated string into several processes, each parsed in its
 * own constructor. Its CanProduce returns the first process whose inputs are covered. ToString
 * turns a process back into text, writing an amount of 1 without the "n*" prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace HexagonGameProject.Data.Code
{
    public class ProductionProcess
    {
        private List<Tuple<string, int>> _input = new List<Tuple<string, int>>();
        private List<Tuple<string, int>> _output = new List<Tuple<string, int>>();

        public ProductionProcess(string inProduction)
        {
            _loadProductionProcess(inProduction);
        }

        public bool CanProduce(params string[] inAvailableItemList)
        {
            // Each input needs at least its amount of matching names among the available items.
            // With input (Wood,2), the items Wood,Wood,Stone give true and Wood,Stone give false.
            return _input.All(inInput => inAvailableItemList.Where(inItem => inItem == inInput.Item1).Count() >= inInput.Item2);
        }

        public List<Tuple<string, int>> Produce()
        {
            // Returns a copy, so callers cannot change the stored list; the tuples themselves are
            // immutable.
            return new List<Tuple<string, int>>(_output);
        }

        public List<Tuple<string, int>> RequiredResources() 
        {
            return new List<Tuple<string, int>>(this._input); 
        }

        private IEnumerable<string> _formatTuple(List<Tuple<string, int>> inTupleList)
        {
            return inTupleList.Select(inItem => inItem.Item2 == 1 ? inItem.Item1 : $"{inItem.Item2}*{inItem.Item1}");
        }

        private static List<Tuple<string, int>> _processItem(string inItemString)
        {
            return inItemString.Split(',').Select(inItem =>
            {
                // An item without '*' gets "1" inserted in front, so "Stone" becomes ("Stone",1)
                // and "3*Stone" becomes ("Stone",3). Names are not trimmed, and int.Parse throws
                // on a non-numeric amount.
                var tmpSplit = inItem.Split(new []{'*'}).ToList();
                if (tmpSplit.Count == 1)
                {
                    tmpSplit.Insert(0, "1");
                }

                return new Tuple<string, int>(tmpSplit[1], int.Parse(tmpSplit[0]));
            }).ToList();
        }

        private void _loadProductionProcess(string inProduction)
        {
            // Both "->" and "=>" separate inputs from outputs. With no separator, only inputs are
            // set and _output stays empty; with more than one separator, the outputs are not read
            // at all.
            var tmpProductionProcess = inProduction.Split(new[]{"->", "=>"}, StringSplitOptions.None);
            _input = _processItem(tmpProductionProcess[0]);

            if(tmpProductionProcess.Length == 2)
            {
                _output = _processItem(tmpProductionProcess[1]);
            }
        }

        public override string ToString()
        {
            if (_output.Count == 0)
            {
                return string.Join(",", _formatTuple(_input)) ?? "";
            }
            
            // Always writes "->", even when the text was parsed from "=>".
            return string.Join(",", _formatTuple(_input)) + "->" + string.Join(",", _formatTuple(_output));
        }
    }

    public class ProductionProcessList
    {
        public ProductionProcessList(string inProduction)
        {
            _loadProductionProcess(inProduction);
        }

        private List<ProductionProcess> _processList;

        public List<ProductionProcess> ProcessList
        {
            get { return new List<ProductionProcess>(this._processList); }
        }

        public ProductionProcess CanProduce(params string[] inAvailableItemList)
        {
            // Processes are checked in the order they appeared in the string; null means none can
            // run.
            foreach (var tmpItem in _processList)
            {
                if (tmpItem.CanProduce(inAvailableItemList))
                {
                    return tmpItem;
                }
            }

            return null;
        }

        public List<string> Produce(ProductionProcess inProcess)
        {
            // Only names are kept, so an output "2*Plank" yields a single "Plank".
            return inProcess.Produce().Select(inItem => inItem.Item1).ToList();
        }

        public override string ToString()
        {
            return string.Join(";", _processList);
        }

        private void _loadProductionProcess(string inProduction)
        {
            // RemoveEmptyEntries drops empty parts, so a trailing or doubled ';' adds no process.
            _processList = inProduction.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(inItem =>
                new ProductionProcess(inItem)).ToList();
        }
    }
}

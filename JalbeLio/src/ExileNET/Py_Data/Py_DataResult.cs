/*
 * Turns a JSON object into a label, taken from "type", and a list with one py_data_ResultEntries
 * for each element of its "result" array. The empty constructor leaves that list null.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
namespace ExileNET.Py_Data
{
    public class Py_DataResult
    {
        public Py_DataResult(JObject jsonResult)
        {
            Label = (string)jsonResult["type"];
            JArray result = (JArray)jsonResult["result"];
            ResultEntries = new List<py_data_ResultEntries>();
            // Every element must be a JSON object, or the cast throws. A missing "result" key
            // makes the loop throw, and an empty array leaves the list empty.
            foreach (JObject u in result)
                ResultEntries.Add(new py_data_ResultEntries(u));
        }

        /// <summary>
        /// One price of the price site, filled through currency, max and min.
        /// </summary>
        public Py_DataResult()
        {
        }

        public string currency { get; internal set; }

        public double max { get; internal set; }

        public double min { get; internal set; }

        public string Label { get; internal set; }

        public List<py_data_ResultEntries> ResultEntries { get; internal set; }
    }
}

/*
 * Copies the "name", "text" and "type" strings of one element of the "result" array. A missing key
 * leaves its property null.
 */
using Newtonsoft.Json.Linq;
namespace ExileNET.Py_Data
{
    public class py_data_ResultEntries
    {
        public py_data_ResultEntries(JObject jsonResult)
        {
            Name = (string)jsonResult["name"];
            Text = (string)jsonResult["text"];
            Type = (string)jsonResult["type"];
        }

        public string Name { get; internal set; }

        public string Text { get; internal set; }

        public string Type { get; internal set; }
    }
}

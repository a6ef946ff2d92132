/*
 * Describes one window's field layout as a set of index strings, keyed by window name plus amount,
 * and converts it to and from a semicolon-separated config record. FromConfig reads positions 0 to
 * 5 in the order name, amount, company name, tax id, address, bank, and ToConfig writes them back
 * in the same order. control_type and version are not part of the record.
 */
namespace business
{
    public class IndexMap
    {
        public string key
        {
            get
            {
                // MapConfig uses this as its dictionary key; e.g. window "W" with amount "100"
                // gives "W_100".
                return this.window_name + "_" + this.amount;
            }
        }

        public string window_name { get; set; }

        public string co_name_index { get; set; }
        public string control_type { get; set; }
        public string tax_id_index { get; set; }
        public string amount_index { get; set; }
        public string address_index { get; set; }
        public string bank_index { get; set; }
        public string amount { get; set; }
        public string version { get; set; }

        /// <summary>
        /// 解析，使用;分割
        /// </summary>
        public void FromConfig(string s)
        {
            // Fewer fields than expected is allowed: e.g. "W;100;1" sets name, amount and company
            // index and leaves the rest empty.
            string[] spl = s.Split(this.separator);
            this.window_name = this.select(spl, 0);
            this.amount = this.select(spl, 1);
            this.co_name_index = this.select(spl, 2);
            this.tax_id_index = this.select(spl, 3);
            this.address_index = this.select(spl, 4);
            this.bank_index = this.select(spl, 5);
        }

        /// <summary>
        /// Returns an empty string for a position past the end of the array instead of throwing.
        /// </summary>
        private string select(string[] arr, int index)
        {
            if (arr.Length > index)
            {
                return arr[index];
            }
            return "";
        }

        public string ToConfig()
        {
            string s = this.window_name + this.separator + this.amount + this.separator + this.co_name_index + this.separator + this.tax_id_index;
            // Address and bank are appended together, and only when address is not exactly empty;
            // e.g. "W;100;1;2" round-trips without them.
            if (this.address_index != "")
            {
                s = s + this.separator + this.address_index + this.separator + this.bank_index;
            }
            return s;
        }
        private char separator = ';';
    }
}

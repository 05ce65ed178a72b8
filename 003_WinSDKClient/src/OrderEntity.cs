/*
 * Holds an order response: a numeric code, an order id, a URL, a message, an integer amount and a
 * sign string. Each value is an auto-property and also has a get/set method pair over that same
 * property, so either route reads and writes the same value.
 */
namespace WinSDK.Client
{
    public class OrderEntity
    {
        public int code { get; set; }
        public string orderid { get; set; }
        public string url { get; set; }

        public string message { get; set; }

        public int amount { get; set; }

        public string sign { get; set; }

        public int getCode()
        {
            return code;
        }

        public void setCode(int code)
        {
            this.code = code;
        }

        public string getOrderid()
        {
            return orderid;
        }

        public void setOrderid(string orderid)
        {
            this.orderid = orderid;
        }

        public string getUrl()
        {
            return url;
        }

        public void setUrl(string url)
        {
            this.url = url;
        }

        public string getMessage()
        {
            return message;
        }

        public void setMessage(string message)
        {
            this.message = message;
        }

        public int getAmount()
        {
            return amount;
        }

        public void setAmount(int amount)
        {
            this.amount = amount;
        }

        public string getSign()
        {
            return sign;
        }

        public void setSign(string sign)
        {
            this.sign = sign;
        }

        public override string ToString()
        {
            // Code is printed inside quotes like the string fields, while amount is not. For
            // example, code 0 and amount 600 give code='0' and amount=600.
            return "OrderEntity{" +
                    "code='" + code + '\'' +
                    ", orderid='" + orderid + '\'' +
                    ", url='" + url + '\'' +
                    ", message='" + message + '\'' +
                    ", amount=" + amount +
                    ", sign='" + sign + '\'' +
                    '}';
        }
    }
}

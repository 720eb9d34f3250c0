/*
 * Sends an SMS through one of two configured HTTP endpoints, chosen by IsIntranet, and serialises
 * the whole instance as the request parameters. Callers fill the recipient and text properties, or
 * pass them to a Send overload, which sets SendMode before the shared _Send routine makes the
 * request. CreateMessage posts to a separate messages endpoint and returns the integer in the
 * response. Because the instance itself is the payload, values set by one call remain for the
 * next.
 */
using System;
using System.Configuration;

namespace OpenApi.Net
{
    public class LYSms
    {
        // The appSettings "LYSms.IntranetURL" and "LYSms.InternetURL" of the app's config point at another gateway.
        private static readonly string _IntranetURL = ConfigurationManager.AppSettings["LYSms.IntranetURL"] ?? "http://203.0.113.20/Api/SmsApi/";
        private static readonly string _InternetURL = ConfigurationManager.AppSettings["LYSms.InternetURL"] ?? "http://203.0.113.162:8070/SmsProxy/SendSms";
        public bool IsIntranet
        {
            get;
            set;
        }

        public string SerialNumber
        {
            get;
            set;
        }

        public string Source
        {
            get;
            set;
        }

        public string GroupId
        {
            get;
            set;
        }

        public string Phone
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Content
        {
            get;
            set;
        }

        public string Signature
        {
            get;
            set;
        }

        public DateTime SendDate
        {
            get;
            set;
        }

        public LYSmsSendMode SendMode
        {
            get;
            private set;
        }

        public LYSms(string sn, string source)
        {
            this.IsIntranet = true;
            this.SerialNumber = sn;
            this.Source = source;
            // A SendDate one day before construction makes an unchanged instance always take the
            // immediate-send branch in _Send.
            this.SendDate = DateTime.Now.AddDays(-1);
            this.SendMode = LYSmsSendMode.Sms10001;
        }


        public int CreateMessage()
        {
            string url = this.IsIntranet ? _IntranetURL + "Messages/"
                : _InternetURL;

            string content = LYHelper.ParameterSerializer(this);

            LYRestClient client = new LYRestClient();
            LYResponseData response = client.Post( url , content );

            // On failure, the response's error value becomes the exception message; on success,
            // the value is read without a key.
            if ( !response.Success )
            {
                throw new LYNetException(response.GetValue<string>("error"));
            }

            return response.GetValue<int>();
        }
        
        public int Send10001()
        {
            this.SendMode = LYSmsSendMode.Sms10001;
            return this._Send(3);
        }

        public int Send10001(string phone, string content, string signature, DateTime? sendDate = null)
        {
            this.Phone = phone;
            this.Content = content;
            this.Signature = signature;
            // A null sendDate keeps the current SendDate, which may still hold a value from an
            // earlier call.
            if (sendDate != null)
            {
                this.SendDate = sendDate.Value;
            }

            return this.Send10001();
        }

        public int Send106()
        {
            this.SendMode = LYSmsSendMode.Sms106;
            return this._Send(3);
        }

        public int Send106(string phone, string content, string signature, DateTime? sendDate = null)
        {
            this.Phone = phone;
            this.Content = content;
            this.Signature = signature;
            if (sendDate != null)
            {
                this.SendDate = sendDate.Value;
            }

            return this.Send106();
        }

        private int _Send(int count)
        {
            // count is the number of attempts left: each failed request recurses with count - 1,
            // so _Send(3) makes at most three requests. When every attempt fails, the innermost
            // call returns 0 and the last failed level throws with its own error, which passes up
            // through the outer levels.
            if (count <= 0)
            {
                return 0;
            }

            string content = LYHelper.ParameterSerializer(this);
            string url = string.Empty;
            LYRestClient client = new LYRestClient();
            LYResponseData response = new LYResponseData();

            // A SendDate at or before now uses PUT, and a future one uses POST to a different
            // intranet path. For the internet endpoint both branches use the same URL and differ
            // only in the HTTP method.
            if (DateTime.Now.CompareTo(this.SendDate) >= 0)
            {
                url = this.IsIntranet ? _IntranetURL + "Messages/Send/"
                    : _InternetURL;

                response = client.Put(url, content);
            }
            else
            {
                url = this.IsIntranet ? _IntranetURL + "Messages"
                    : _InternetURL;

                response = client.Post(url, content);
            }


            int id = 0;
            if ( !response.Success )
            {  
                id = this._Send(count - 1);
                
                if (id == 0) throw new LYNetException(response.GetValue<string>("error"));
            }
            else
            {
                // On success, the message number is read from the response's Id field.
                id = response.GetValue<int>("Id");
            }

            return id;
        }
    }
}

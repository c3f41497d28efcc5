/*
 * Queries a remote update and OCR-quota web service and reports each answer only through the
 * delegate properties, never through return values. Each request method builds a query-string URL,
 * posts an empty form with a new WebClient, and handles the reply in an UploadValuesCompleted
 * handler. That handler decodes the reply as UTF-8 JSON into one of the nested structs and picks a
 * callback by comparing its string fields. Callbacks are read when the reply arrives, so callers
 * should set them on the shared instance before calling. Exceptions raised either while starting a
 * request or while handling its reply become the matching error callback.
 */
using System;
using System.Text;
using System.Net;
using System.Collections.Specialized;

namespace GALMENIX {
  #region Service相关 
  public class ClsCheckService {
    #region 私有字段

    #endregion

    #region 公共属性 

    #region 回调函数
    //无最新版本
    internal virtual Action CheckOSNoUpdateCallback { get; set; }
    //有最新版本
    internal virtual Action<string> CheckOSSuggestUpdateCallback { get; set; }
    //客户端没有升级包
    internal virtual Action CheckNoUpdateCallback { get; set; }
    //检测成功
    internal virtual Action<string, string> CheckUpdateSuccessCallback { get; set; }
    //检测操作系统更新需要升级的客户端
    internal virtual Action<string> CheckOSUpdateSuccessCallback { get; set; }

    //检测失败
    internal virtual Action CheckUpdateErrorCallback { get; set; }
    //获取OS更新失败
    internal virtual Action CheckOSUpdateErrorCallback { get; set; }
    //获取剩余OCR Num
    internal virtual Action<string> GetOCRNumCallback { get; set; }
    //获取剩余OCR Num失败
    internal virtual Action CheckErrorCallback { get; set; }
    //设置ocr次数
    internal virtual Action setOCRNumErrorCallback { get; set; }

    #endregion 
    #endregion

    #region 单例模式
    /// <summary>
    /// Every caller gets this same instance, so the callback properties are shared: whatever was
    /// assigned last is what every pending and later request invokes.
    /// </summary>
    public static ClsCheckService sharedInstance { get { return Static.instance; } }
    /// <summary>
    /// The nested struct's static readonly field is built once by its type initializer, which gives
    /// one instance per application domain.
    /// </summary>
    public struct Static
    {
      //这里的参数为默认值，也就是最初始的默认值
      internal static readonly ClsCheckService instance = new ClsCheckService();
    }
    #endregion

    #region 请求结果数据结构
    /// <summary>  
    /// Json序列类实例,保存传回来的序列化数据  
    /// </summary>  
    public struct ServiceData
    {
      string srst;
      public string rst {
        get { return srst; }
        set { srst = value; }
      }
      public ServiceData(string arst) {
        srst = arst;
      }
    }

    /// <summary>
    /// Shape of the checkosupdate reply: success is compared as text against "false", "true" and
    /// "suggest", and address is handed to whichever callback fires.
    /// </summary>
    public struct CheckOSData
    {
      string srsuccess;
      public string success {
        get { return srsuccess; }
        set { srsuccess = value; }
      }

      string sraddress;
      public string address {
        get { return sraddress; }
        set { sraddress = value; }
      }
      public CheckOSData(string asuccess, string aaddress) {
        srsuccess = asuccess;
        sraddress = aaddress;
      }
    }


    /// <summary>
    /// Shape of the checkupdate reply: success must be exactly "true" for an update, and address
    /// and subversion are passed on together.
    /// </summary>
    public struct CheckVersionData
    {
      string srsuccess;
      public string success {
        get { return srsuccess; }
        set { srsuccess = value; }
      }

      string srsubversion;
      public string subversion {
        get { return srsubversion; }
        set { srsubversion = value; }
      }

      string sraddress;
      public string address {
        get { return sraddress; }
        set { sraddress = value; }
      }
      public CheckVersionData(string asuccess, string asubversion, string aaddress) {
        srsuccess = asuccess;
        srsubversion = asubversion;
        sraddress = aaddress;
      }
    }

    /// <summary>
    /// Shape of the reply shared by checkOCRNum and setOCRNum: rst must equal "OK", and num is kept
    /// as a string and passed on without parsing.
    /// </summary>
    public struct OCRLeftData
    {
      string srrst;
      public string rst {
        get { return srrst; }
        set { srrst = value; }
      }

      string srnum;
      public string num {
        get { return srnum; }
        set { srnum = value; }
      }
      public OCRLeftData(string arst, string anum) {
        srrst = arst;
        srnum = anum;
      }
    }
    #endregion

    #region Check OS Update
    /// <summary>
    /// Both arguments are appended to the query exactly as given, without URL encoding; the POST
    /// body itself is an empty form.
    /// </summary>
    internal virtual void checkOSUpdate(string osversion, string version) {
      try {

        string url = "http://api.readerservice.example/v0/ws/wscheckupdate.php?op=checkosupdate";

        url = url + "&osversion=" + osversion;

        url = url + "&version=" + version;
        
        WebClient webClient = new WebClient();
        if (webClient.IsBusy)
          webClient.CancelAsync();
        
        // The handler disposes the client first because each client serves only this one request;
        // the reply is still available through e.Result.
        webClient.UploadValuesCompleted += (sender, e) =>
        {
          webClient.Dispose();
          try {
            // Reading e.Result throws when the request failed or was cancelled, so those cases
            // reach the catch below and raise CheckOSUpdateErrorCallback.
            Byte[] jsonStrParam = e.Result; //得到返回的字符串,字符串为Json写成  
            if (jsonStrParam == null) {
              if (CheckOSUpdateErrorCallback != null) {
                CheckOSUpdateErrorCallback();
              }
              return;
            }

            ////获取Json中的字符串  
            string str = Encoding.UTF8.GetString(jsonStrParam);

            CheckOSData resultStr = ClsUtils.JsonHelper.JsonDeserialize<CheckOSData>(str);
            

            // Order decides the outcome: with CheckOSNoUpdateCallback set,
            // {"success":"suggest","address":null} reports no update rather than a suggestion;
            // with it unset, those checks are skipped entirely.
            if (CheckOSNoUpdateCallback != null) {
              if (resultStr.success == "false") {
                CheckOSNoUpdateCallback();
                return;
              }
              if (resultStr.address == null) {
                CheckOSNoUpdateCallback();
                return;
              }
            }

            // "true" means an update is required; with a non-null address, any success value other
            // than "false", "true" or "suggest" invokes no callback at all.
            if (CheckOSUpdateSuccessCallback != null && resultStr.success == "true") {
              CheckOSUpdateSuccessCallback(resultStr.address);
              return;
            }

            if (CheckOSSuggestUpdateCallback != null && resultStr.success == "suggest") {
              CheckOSSuggestUpdateCallback(resultStr.address);
              return;
            }

          } catch (Exception) {
            if (CheckOSUpdateErrorCallback != null) {
              CheckOSUpdateErrorCallback();
            }
          }
        };
        // Parameters travel only in the query string; this call returns at once and the handler
        // runs when the reply arrives.
        webClient.UploadValuesAsync(new Uri(url), "POST", new NameValueCollection());
      } catch (Exception) {
        // Only setup failures, such as a URL that Uri rejects, arrive here; exceptions inside the
        // handler are caught by the handler's own catch.
        if (CheckOSUpdateErrorCallback != null)
          CheckOSUpdateErrorCallback();
      }
    }
    #endregion

    #region CheckUpdate
    /// <summary>
    /// Unlike checkOSUpdate, any success value other than "true" counts as no update here, and the
    /// reply also carries a subversion back to the caller.
    /// </summary>
    internal virtual void checkUpdate(string version,string subversion) { 
      try {

        string url = "http://api.readerservice.example/v0/ws/wscheckupdate.php?op=checkupdate&"; 
        url += "version="+version;
        url += "&subversion=" + subversion;
       
        WebClient webClient = new WebClient();
        if (webClient.IsBusy)
          webClient.CancelAsync();

        webClient.UploadValuesCompleted += (sender, e) =>
        {
          webClient.Dispose();
          try {  
            Byte[] jsonStrParam = e.Result; //得到返回的字符串,字符串为Json写成  
            if (jsonStrParam == null) {
              if (CheckUpdateErrorCallback != null) { 
                CheckUpdateErrorCallback();
              }
              return;
            }

            ////获取Json中的字符串  
            string str = Encoding.UTF8.GetString(jsonStrParam);

            CheckVersionData resultStr = ClsUtils.JsonHelper.JsonDeserialize<CheckVersionData>(str);

            // Example: {"success":"true","address":null} gives no update when
            // CheckNoUpdateCallback is set, but with it unset CheckUpdateSuccessCallback receives
            // a null address.
            if (CheckNoUpdateCallback != null) {
              if (resultStr.success != "true") {
                CheckNoUpdateCallback();
                return;
              }
              if (resultStr.address == null) {
                CheckNoUpdateCallback();
                return;
              }
            }
         
            if (CheckUpdateSuccessCallback != null && resultStr.success=="true") { 
              // Address comes first and subversion second, matching the Action<string, string>
              // order.
              CheckUpdateSuccessCallback(resultStr.address, resultStr.subversion);
              return;
            } 

          } catch (Exception) {
            if (CheckUpdateErrorCallback != null) {
              CheckUpdateErrorCallback();
            }
          }
        };
        webClient.UploadValuesAsync(new Uri(url), "POST", new NameValueCollection());
      } catch (Exception) { 
        if (CheckUpdateErrorCallback != null)
          CheckUpdateErrorCallback();
      }
    }
    #endregion

    /// <summary>
    /// Asks for the remaining OCR count of the given serial; the count arrives as a string through
    /// GetOCRNumCallback, and CheckErrorCallback covers transport, parsing and rejected replies.
    /// </summary>
    internal virtual void checkOCRNum(string sn) { 
      try {

        string url = "http://api.readerservice.example/v4/restore/leftocrs?apikey=YOUR_API_KEY&snkey=" + sn;

        WebClient webClient = new WebClient();
        if (webClient.IsBusy)
          webClient.CancelAsync();

        webClient.UploadValuesAsync(new Uri(url), "POST", new NameValueCollection());
        webClient.UploadValuesCompleted += (sender, e) =>
        {
          try {
            Byte[] jsonStrParam = e.Result; //得到返回的字符串,字符串为Json写成  
            if (jsonStrParam == null) {
              if (CheckErrorCallback != null)
                CheckErrorCallback();
              return;
            }

            //获取Json中的字符串  
            string str = Encoding.UTF8.GetString(jsonStrParam);

            OCRLeftData resultStr = ClsUtils.JsonHelper.JsonDeserialize<OCRLeftData>(str);

            // When CheckErrorCallback is unset these checks are skipped, so a reply whose rst is
            // not "OK" but which has a num still reaches GetOCRNumCallback.
            if (CheckErrorCallback != null) {
              if (resultStr.rst != "OK") {
                CheckErrorCallback();
                return;
              }
              if (resultStr.num == null) {
                CheckErrorCallback();
                return;
              }
            }

            if (GetOCRNumCallback != null && resultStr.num != null) {
              GetOCRNumCallback(resultStr.num);
              return;
            }
          } catch (Exception) {
            if (CheckErrorCallback != null) {
              CheckErrorCallback();
            }
          }
        };
      } catch (Exception) {
        if (CheckErrorCallback != null)
          CheckErrorCallback();
      }
    }

    /// <summary>
    /// Sends num and sn as given; the server's answer is reported through the same
    /// GetOCRNumCallback as checkOCRNum, so one handler receives both, while errors go to
    /// setOCRNumErrorCallback.
    /// </summary>
    internal virtual void setOCRNum(string num,string sn) {
      try {
        string url = "http://api.readerservice.example/v4/restore/useocr?apikey=YOUR_API_KEY&snkey=" + sn + "&num=" + num;

        WebClient webClient = new WebClient();
        if (webClient.IsBusy)
          webClient.CancelAsync();

        webClient.UploadValuesAsync(new Uri(url), "POST", new NameValueCollection());
        webClient.UploadValuesCompleted += (sender, e) =>
        {
          try {
            Byte[] jsonStrParam = e.Result; //得到返回的字符串,字符串为Json写成  
            if (jsonStrParam == null) {
              if (setOCRNumErrorCallback != null)
                setOCRNumErrorCallback();
              return;
            }

            //获取Json中的字符串  
            string str = Encoding.UTF8.GetString(jsonStrParam);

            OCRLeftData resultStr = ClsUtils.JsonHelper.JsonDeserialize<OCRLeftData>(str);

            // Same gating as checkOCRNum: without setOCRNumErrorCallback, a non-"OK" reply with a
            // num is still treated as success.
            if (setOCRNumErrorCallback != null) {
              if (resultStr.rst != "OK") {
                setOCRNumErrorCallback();
                return;
              }
              if (resultStr.num == null) {
                setOCRNumErrorCallback();
                return;
              }
            }

            if (GetOCRNumCallback != null && resultStr.num!=null) {
              GetOCRNumCallback(resultStr.num);
              return;
            }
          } catch (Exception) {
            if (setOCRNumErrorCallback != null) {
              setOCRNumErrorCallback();
            }
          }
        };
      } catch (Exception) {
        if (setOCRNumErrorCallback != null)
          setOCRNumErrorCallback();
      }
    }
    #region 公共方法

    #endregion
  }
  #endregion
}

/*
 * Uploads files to a remote service and downloads the file it produces. An image sent for OCR gets
 * its returned PDF saved beside it, and a file sent for a QR code gets the QR image saved in the
 * temp directory. Results go out only through the delegate properties: a local path on success and
 * an empty string on failure. Three lists on the shared instance track PDF work in flight:
 * ocrPaths refuses duplicate images, and downloadWebs with pdfPaths let cancelDownloadPdf stop
 * downloads and delete their files. Each upload completion handler parses the JSON reply into
 * BackData and starts a second WebClient for the download.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using static GALMENIX.ClsUtils;
using NaturalReaderModel;
namespace GALMENIX {
  #region Download And Upload
  public class ClsDownloadAndUpload
  {
    #region 公共属性 

    #region callback
    /// <summary>
    /// Images whose OCR upload or PDF download is still pending; an entry is removed on failure or
    /// when its download completes.
    /// </summary>
    internal virtual List<string> ocrPaths { get; set; }
    /// <summary>
    /// PDF download clients in flight, kept so cancelDownloadPdf can cancel them; each one removes
    /// itself when it completes.
    /// </summary>
    internal virtual List<System.Net.WebClient> downloadWebs { get; set; }
    /// <summary>
    /// Target paths of those downloads, deleted by cancelDownloadPdf if a file exists there.
    /// </summary>
    internal virtual List<string> pdfPaths { get; set; }

    internal virtual Action<string> uploadCallback { get; set; }
    internal virtual Action<string> downloadCallback { get; set; }
    /// <summary>
    /// Receives the saved PDF path, or an empty string for any failed step.
    /// </summary>
    internal virtual Action<string> convertOcrCallback { get; set; }
    internal virtual Action<string> getQrCallback { get; set; }

    /// <summary>
    /// Receives ProgressPercentage, from 0 to 100, widened to float.
    /// </summary>
    internal virtual Action<float> uploadProgressCallback { get; set; }
    internal virtual Action<float> downloadProgressCallback { get; set; }
    #endregion

    #endregion

    /// <summary>
    /// The lists start empty so the shared instance can be used straight away.
    /// </summary>
    public ClsDownloadAndUpload() {
      ocrPaths = new List<string>();
      downloadWebs = new List<System.Net.WebClient>();
      pdfPaths = new List<string>();
    }

    #region 单例模式
    /// <summary>
    /// Shared instance, so the lists and callbacks are common to every caller.
    /// </summary>
    public static ClsDownloadAndUpload sharedInstance { get { return Static.instance; } }
    public struct Static
    {
      //这里的参数为默认值，也就是最初始的默认值
      internal static readonly ClsDownloadAndUpload instance = new ClsDownloadAndUpload();
    }
    #endregion

    #region 请求结果数据结构
    /// <summary>
    /// Upload reply; UploadImageToGetPdf reads only pdfurl and UploadFileToGetQrFile reads only
    /// qrpng.
    /// </summary>
    public struct BackData
    {
      string srrst;
      public string rst {
        get { return srrst; }
        set { srrst = value; }
      }

      string srfileurl;
      public string fileurl {
        get { return srfileurl; }
        set { srfileurl = value; }
      }

      string srpdfurl;
      public string pdfurl {
        get { return srpdfurl; }
        set { srpdfurl = value; }
      }

      string srqrpng;
      public string qrpng {
        get { return srqrpng; }
        set { srqrpng = value; }
      }
      public BackData(string arst, string afileurl, string apdfurl, string aqrpng) {
        srrst = arst;
        srfileurl = afileurl;
        srpdfurl = apdfurl;
        srqrpng = aqrpng;
      }
    }
    #endregion

    #region download 
    /// <summary>
    /// Requests cancellation of every tracked PDF download, deletes any file already at its target
    /// path, then empties both lists; ocrPaths is left as it is.
    /// </summary>
    internal virtual void cancelDownloadPdf() {
      if (downloadWebs != null) {
        foreach(var downloadWeb in downloadWebs)
          downloadWeb.CancelAsync();
      }
      if(pdfPaths!=null)
      foreach (var pdfPath in pdfPaths) {
        if (File.Exists(pdfPath))
          File.Delete(pdfPath);
      }
      downloadWebs.Clear();
      pdfPaths.Clear();
    }
    #endregion

    #region Upload Image
    /// <summary>
    /// Returns silently when more than three images are pending, so at most four run at once, or
    /// when the same path is pending; with four entries a fifth call does nothing.
    /// </summary>
    internal virtual void UploadImageToGetPdf(string imagePath) {

      if (ocrPaths.Count > 3)
        return;

      if (ocrPaths != null)
        foreach (var cachePath in ocrPaths) {
          if (cachePath == imagePath)
            return;
        }

      string url = "http://api.readerservice.example/v4/files/up?apikey=YOUR_API_KEY&action=ocr";

      WebClient webClient = new WebClient();
      if (webClient.IsBusy)
        webClient.CancelAsync();

      // The path is recorded as soon as the upload starts, so a repeat call for it is refused
      // until it is removed again.
      webClient.UploadFileAsync(new Uri(url), "POST", imagePath); 
      ocrPaths.Add(imagePath);
      webClient.UploadProgressChanged += (sender, e) =>
      {
        if (uploadProgressCallback != null)
          uploadProgressCallback(e.ProgressPercentage);
      };


      webClient.UploadFileCompleted  += (sender, e) =>
      {
        // This branch runs only when convertOcrCallback is set; without it a failed upload goes on
        // to e.Result, which throws, and the catch below cleans up.
        if (convertOcrCallback != null && e.Error!=null) {
          convertOcrCallback("");
          if (ocrPaths != null)
            foreach (var cachePath in ocrPaths) {
              if (cachePath == imagePath) {
                ocrPaths.Remove(cachePath);
                break;
              }
            }
          return;
        }
        try {
          Byte[] jsonStrParam = e.Result; //得到返回的字符串,字符串为Json写成  

          //获取Json中的字符串  
          string str = Encoding.UTF8.GetString(jsonStrParam);

          BackData result = JsonHelper.JsonDeserialize<BackData>(str);

          WebClient downloadClient = new WebClient();
          downloadWebs.Add(downloadClient);
          // The PDF takes the image's folder and base name, so C:\scans\page1.jpg becomes
          // C:\scans\page1.pdf.
          string downloadPath = System.IO.Path.GetDirectoryName(imagePath) + "\\" + System.IO.Path.GetFileNameWithoutExtension(imagePath) + ".pdf";
          pdfPaths.Add(downloadPath);

          if (downloadClient.IsBusy)
            downloadClient.CancelAsync();

          downloadClient.DownloadFileAsync(new Uri(result.pdfurl), downloadPath);
          downloadClient.DownloadProgressChanged += (senderD, eD) =>
          {
            if (downloadProgressCallback != null)
              downloadProgressCallback(eD.ProgressPercentage);
          };


          downloadClient.DownloadFileCompleted += (senderInner, eInner) =>
          {
            // Bookkeeping is undone before any callback, so a retry of the same image is accepted
            // and cancelDownloadPdf no longer sees this download.
            downloadWebs.Remove(downloadClient);
            pdfPaths.Remove(downloadPath);
            if (ocrPaths != null)
              foreach (var cachePath in ocrPaths) {
                if (cachePath == imagePath) {
                  ocrPaths.Remove(cachePath);
                  break;
                }
              }
            if (convertOcrCallback != null)
              if (eInner.Error != null) {
                if (File.Exists(downloadPath))
                  File.Delete(downloadPath);
                convertOcrCallback("");
              }
              else {
                // A second request reads the PDF's Content-Length, and the file is kept only if
                // its size matches: 10240 bytes on disk against a header of 10240 reports the
                // path, while any other size deletes the file; a missing header gives -1, which
                // never matches.
                HttpWebRequest lengthRequest = (HttpWebRequest)HttpWebRequest.Create(result.pdfurl);
                lengthRequest.BeginGetResponse(asyncResult =>
                {
                  try {
                    HttpWebRequest request = (HttpWebRequest)asyncResult.AsyncState;
                    HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(asyncResult);
                    long len = response.ContentLength;
                    FileInfo downFile = new FileInfo(downloadPath);
                    if (downFile.Length == len)
                      convertOcrCallback(downloadPath);
                    else {
                      File.Delete(downloadPath);
                      convertOcrCallback("");
                    }
                    response.Close();
                  }
                  catch (Exception) {
                    if (convertOcrCallback != null)
                      convertOcrCallback("");
                  }
                }, lengthRequest);
              }
          };
        }
        catch (Exception) {
          // Removes the first matching entry, just as the loop above does.
          ocrPaths.Remove(imagePath);
          if (convertOcrCallback != null)
            convertOcrCallback("");
        }
      };

    }
    #endregion

    #region Upload file
    /// <summary>
    /// Unlike the OCR path, this has no duplicate check or tracking, so cancelDownloadPdf cannot
    /// stop its download.
    /// </summary>
    internal virtual void UploadFileToGetQrFile(string filePath) {
      string url = "http://api.readerservice.example/v4/files/up?apikey=YOUR_API_KEY&action=qr";

      WebClient webClient = new WebClient();
      if (webClient.IsBusy)
        webClient.CancelAsync();

      webClient.UploadFileAsync(new Uri(url), "POST", filePath); 

      webClient.UploadProgressChanged += (sender, e) =>
      {
        if (uploadProgressCallback != null)
          uploadProgressCallback(e.ProgressPercentage);
      };


      webClient.UploadFileCompleted += (sender, e) =>
      {
        try {
          // If the upload failed, e.Result throws before the e.Error check below is reached, so
          // the failure reaches getQrCallback through the catch.
          Byte[] jsonStrParam = e.Result; //得到返回的字符串,字符串为Json写成  

          //获取Json中的字符串  
          string str = Encoding.UTF8.GetString(jsonStrParam);

          BackData result = JsonHelper.JsonDeserialize<BackData>(str);

          if (getQrCallback != null&&e.Error!=null) {
            getQrCallback("");
            return;
          }

          WebClient downloadClient = new WebClient();
          // The QR image is saved in the temp directory under the file name taken from the qrpng
          // URL.
          string downloadPath = NrFilePathManager.tempDirectory() + "\\" + Path.GetFileName(result.qrpng);

          if (downloadClient.IsBusy)
            downloadClient.CancelAsync();

          downloadClient.DownloadFileAsync(new Uri(result.qrpng), downloadPath);
          downloadClient.DownloadProgressChanged += (senderD, eD) =>
          {
            if (downloadProgressCallback != null)
              downloadProgressCallback(eD.ProgressPercentage);
          };


          // Reports the saved path, or an empty string if the download reported an error.
          downloadClient.DownloadFileCompleted += (senderInner, eInner) =>
          {
            if (getQrCallback != null)
              if (eInner.Error != null)
                getQrCallback("");
              else
                getQrCallback(downloadPath);
          };
        }
        catch (Exception) {
          if (getQrCallback != null)
            getQrCallback("");
        }
      };

    }
    #endregion
     
  }
  #endregion
}

/*
 * Passes OCR folder operations through to the OcrManager singleton, reached through one shared
 * instance whose constructor loads OcrManager on first use of sharedInstance. Each method
 * delegates to OcrManager. RemoveFolder also deletes the PDF named after the folder, and
 * GetFolders copies the manager's list into a list this object keeps and reuses.
 */
namespace GALMENIX
{
    using NaturalReaderModel;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    public class ImageRepository
    {
        /// <summary>
        /// Reused by every GetFolders call; its contents are replaced each time.
        /// </summary>
        private List<Ocr> imgFolderList;

        internal ImageRepository()
        {
            if (this._imgFolderList == null)
            {
                this._imgFolderList = new List<Ocr>();
            }
            OcrManager.SharedInstance().load();
        }

        /// <summary>
        /// Replaces the manager's whole folder list with the given entries in the same order, then
        /// persists it. An empty list leaves no folders saved.
        /// </summary>
        public virtual void Save(List<Ocr> tempocr)
        {
            OcrManager.SharedInstance().OcrList.Clear();
            for (int i = 0; i < tempocr.Count; i++)
            {
                OcrManager.SharedInstance().OcrList.Add(tempocr[i]);
            }
            OcrManager.SharedInstance().save();
        }

        public virtual Ocr CreateFolderWithImageList(string folderName, List<string> imageUrls)
        {
            return OcrManager.SharedInstance().createOcrWithImagePaths(folderName, imageUrls);
        }

        public virtual void RemoveFolder(Ocr ocr)
        {
            // Any exception from either step is swallowed: if removeOcr throws, the PDF is kept,
            // and a PDF that cannot be deleted goes unreported.
            try
            {
                OcrManager.SharedInstance().removeOcr(ocr);
                // The PDF sits under the document path and takes the folder's last path segment as
                // its name, the same naming DocumentRepository uses to match OCR folders to files.
                File.Delete(ClsUtils.sharedInstance.getDocumentPath() + Path.GetFileName(ocr.FolderPath) + ".pdf");
            }
            catch (Exception)
            {
            }
        }

        public virtual void UpdateFolder(Ocr ocr)
        {
            OcrManager.SharedInstance().updateOcr(ocr);
        }

        public virtual OcrImage AddImageToFolder(string path, Ocr ocr)
        {
            return OcrManager.SharedInstance().addImageToOcr(path, ocr);
        }

        /// <summary>
        /// Returns the kept list itself, not a copy, so the next call clears and refills a list a
        /// caller may still hold. A null manager list yields an empty result.
        /// </summary>
        public virtual List<Ocr> GetFolders()
        {
            this._imgFolderList.Clear();
            List<Ocr> ocrList = OcrManager.SharedInstance().OcrList;
            if (ocrList != null)
            {
                foreach (Ocr ocr in ocrList)
                {
                    this._imgFolderList.Add(ocr);
                }
            }
            return this._imgFolderList;
        }

        public virtual void DeleteImage(OcrImage ocrImage, Ocr ocr)
        {
            OcrManager.SharedInstance().deleteImage(ocrImage, ocr);
        }

        public virtual void RenameFolder(string newName, Ocr ocr)
        {
            OcrManager.SharedInstance().renameOcr(newName, ocr);
        }

        public virtual void SwitchTwoImages(OcrImage firstImage, OcrImage secondImage, Ocr ocr)
        {
            OcrManager.SharedInstance().switchTwoImages(firstImage, secondImage, ocr);
        }

        // Properties
        public virtual List<Ocr> _imgFolderList
        {
            get
            {
                return this.imgFolderList;
            }
            set
            {
                this.imgFolderList = value;
            }
        }

        internal static ImageRepository sharedInstance
        {
            get
            {
                return Static.instance;
            }
        }

        // Nested Types
        public struct Static
        {
            internal static readonly ImageRepository instance;
            static Static()
            {
                ImageRepository.Static.instance = new ImageRepository();
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using GALMENIX;

namespace NaturalReaderModel
{
    /// <summary>One page image of an OCR book and the PDF that OCR makes of it beside it.</summary>
    public class OcrImage
    {
        public string Path { get; set; }
        public string PdfPath { get; set; }
    }

    /// <summary>An OCR book: a folder of page images, in reading order, with the place where reading stopped.</summary>
    public class Ocr
    {
        public string FolderPath { get; set; }
        public int CurrentPage { get; set; }
        public int CurrentSentence { get; set; }
        public DateTime UpdateTime { get; set; }
        public List<OcrImage> Images { get; set; } = new List<OcrImage>();
    }

    /// <summary>The OCR books, kept in ocr.xml; each book's images are copied into its own folder under the OCR path.</summary>
    public class OcrManager
    {
        const string FileName = "ocr.xml";
        static readonly object sync = new object();
        static OcrManager instance;

        public List<Ocr> OcrList { get; set; }

        public static OcrManager SharedInstance()
        {
            lock (sync)
            {
                if (instance == null)
                {
                    instance = new OcrManager();
                    instance.load();
                }
                return instance;
            }
        }

        public void load()
        {
            OcrList = ModelFile.Load<List<Ocr>>(FileName);
        }

        public void save()
        {
            ModelFile.Save(FileName, OcrList);
        }

        public Ocr createOcrWithImagePaths(string folderName, List<string> paths)
        {
            Ocr ocr = new Ocr { FolderPath = ClsUtils.sharedInstance.getOCRPath() + folderName, UpdateTime = DateTime.Now };
            Directory.CreateDirectory(ocr.FolderPath);
            OcrList.Add(ocr);
            foreach (string path in paths)
                addImageToOcr(path, ocr);
            save();
            return ocr;
        }

        /// <summary>Copies the image into the book's folder, under a new name if that one is taken, and appends it.</summary>
        public OcrImage addImageToOcr(string path, Ocr ocr)
        {
            string name = System.IO.Path.GetFileNameWithoutExtension(path);
            string ext = System.IO.Path.GetExtension(path);
            string target = System.IO.Path.Combine(ocr.FolderPath, name + ext);
            for (int n = 1; File.Exists(target); n++)
                target = System.IO.Path.Combine(ocr.FolderPath, name + "(" + n + ")" + ext);
            Directory.CreateDirectory(ocr.FolderPath);
            File.Copy(path, target);

            OcrImage image = new OcrImage { Path = target, PdfPath = System.IO.Path.ChangeExtension(target, ".pdf") };
            ocr.Images.Add(image);
            save();
            return image;
        }

        /// <summary>Drops the book from the list and deletes its folder of images.</summary>
        public void removeOcr(Ocr ocr)
        {
            OcrList.Remove(ocr);
            save();
            if (Directory.Exists(ocr.FolderPath))
                Directory.Delete(ocr.FolderPath, true);
        }

        /// <summary>Moves the book's folder to the new name in the OCR path; its images move with it.</summary>
        public void renameOcr(string newName, Ocr ocr)
        {
            string folder = ClsUtils.sharedInstance.getOCRPath() + newName;
            if (Directory.Exists(ocr.FolderPath))
                Directory.Move(ocr.FolderPath, folder);
            ocr.FolderPath = folder;
            foreach (OcrImage image in ocr.Images)
            {
                image.Path = System.IO.Path.Combine(folder, System.IO.Path.GetFileName(image.Path));
                image.PdfPath = System.IO.Path.ChangeExtension(image.Path, ".pdf");
            }
            save();
        }

        /// <summary>Saves the new values of a book taken from OcrList.</summary>
        public void updateOcr(Ocr ocr)
        {
            save();
        }

        /// <summary>Removes the page and deletes its image and any PDF made of it.</summary>
        public void deleteImage(OcrImage image, Ocr ocr)
        {
            ocr.Images.Remove(image);
            save();
            File.Delete(image.Path);
            File.Delete(image.PdfPath);
        }

        public void switchTwoImages(OcrImage first, OcrImage second, Ocr ocr)
        {
            int i = ocr.Images.IndexOf(first);
            int j = ocr.Images.IndexOf(second);
            ocr.Images[i] = second;
            ocr.Images[j] = first;
            save();
        }
    }
}

using Melravia.PureAccess.ADPod.Common;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;

namespace SharedFiles
{
    public class Tools
    {
        public static string LogFileDir;       //logFileName

        /// <summary>
        /// Starts Notepad and returns at once without waiting for it to close.
        /// </summary>
        public static void Notepad(string pathAndFileName)
        {
            var p = new Process();
            p.StartInfo.FileName = "Notepad.exe";
            p.StartInfo.Arguments = pathAndFileName;
            p.Start();
            p.Dispose();
        }

        /// <summary>
        /// Saves the bitmap as a JPEG at quality 50. Returns false with errMessage set when the
        /// bitmap is null, the file exists and overwriteIfExists is false, or saving throws.
        /// errMessage is left unchanged on success.
        /// </summary>
        public static bool BitmapToJpgFile(Bitmap myBitmap, string pathAndJpgName, bool overwriteIfExists, ref string errMessage)
        {
            if (myBitmap == null)
            {
                errMessage = "myBitmap == null";
                return false;
            }
            if (!overwriteIfExists && System.IO.File.Exists(pathAndJpgName))
            {
                errMessage = "File exists: " + pathAndJpgName;
                return false;
            }
            try
            {
                // If no JPEG encoder is found, the codec is null and Save throws; that failure is
                // reported through errMessage.
                ImageCodecInfo myImageCodecInfo = GetEncoderInfo("image/jpeg");
                Encoder myEncoder = Encoder.Quality;
                var myEncoderParameters = new EncoderParameters(1);
                var myEncoderParameter = new EncoderParameter(myEncoder, 50L);
                myEncoderParameters.Param[0] = myEncoderParameter;

                myBitmap.Save(pathAndJpgName, myImageCodecInfo, myEncoderParameters);
                return true;
            }
            catch (Exception exc)
            {
                LogUtil.Error(exc.Message, exc);
                errMessage = @"Create Bitmap Exception: " + exc.Message;
                return false;
            }
        }

        /// <summary>
        /// Method to get encoder infor for given image format.
        /// </summary>
        /// <param name="mimeType">Image format</param>
        /// <returns>image codec info.</returns>
        private static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            int j;
            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                {
                    return encoders[j];
                }
            }
            return null;
        }
    }
}

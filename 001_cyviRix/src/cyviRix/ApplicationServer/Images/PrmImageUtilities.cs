/*
 * Loads one image attachment through a database object context, or from the file path it points
 * to, into a PrmImage that a client session can read, resample, convert, rotate and save back.
 * SetDBContext, or the constructor that calls it, must run first, because it creates the object
 * context, the codec set and the image. GetImageInformationEx, ConvertImage and RotateImage then
 * call LoadAttachment and ResetImage, which fill the attachment fields and imageInformation.
 * ConvertImageEx and RotateImage change the pages in memory only. SaveChanges then either rewrites
 * the same attachment or splits the pages into new attachments, and commits everything in one
 * objectContext.SaveChanges call.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.IO;

using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;

using Neo.Core;
using Leadtools.Codecs;
using Leadtools;
using Leadtools.ImageProcessing;

using ApplicationServer.Interfaces;
using BusinessObject = cyviRix.Prm.BusinessObject;

namespace cyviRix.ApplicationServer.Images
{
    /// <summary>
    /// PerSession gives each client session its own instance, so the loaded attachment and working
    /// image stay in the fields between calls; AddressFilterMode.Any accepts messages whatever
    /// their To address.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = System.ServiceModel.InstanceContextMode.PerSession, AddressFilterMode=AddressFilterMode.Any)]
    public class PrmImageUtilities : IDisposable, IPrmImageUtilities
    {
        /// <summary>
        /// Shared by the PrmImage and by every Save call in this class; created in SetDBContext and
        /// disposed in Dispose.
        /// </summary>
        protected RasterCodecs rasterCodecs;
        /// <summary>
        /// Working copy that ConvertImageEx and RotateImage change in place; ResetImage reloads it
        /// from rawAttachment.AttachmentContent, which undoes those changes.
        /// </summary>
        protected PrmImage image;
        /// <summary>
        /// Built by ResetImage and set to null when ResetImage fails, so GetImageInformation
        /// returns null until an image loads.
        /// </summary>
        protected ImageInformation imageInformation;
        protected ObjectContext objectContext;
        /// <summary>
        /// Key that LoadAttachment uses for both the raw attachment lookup and the attachment
        /// lookup.
        /// </summary>
        protected Guid attachmentUid;
        protected BusinessObject.Attachment attachment;
        /// <summary>
        /// Holds the content bytes; for a file-linked attachment LoadAttachment fills them from the
        /// file, in memory only.
        /// </summary>
        protected BusinessObject.RawAttachment rawAttachment;
        protected BusinessObject.AttachmentGroup attachmentGroup;
        /// <summary>
        /// set to true if the attachment points to a file system based attachment
        /// </summary>
        protected bool linkedAttachment;

        /// <summary>
        /// Leaves every field null, so SetDBContext must be called before any other instance
        /// method.
        /// </summary>
        public PrmImageUtilities()
        {

        }

        public PrmImageUtilities(IDBContext dbContext)
        {
            this.SetDBContext(dbContext);
        }

        /// <summary>
        /// Only assembly names starting with Leadtools.Codecs. are handled; any other name returns
        /// null so normal resolution carries on. For example "Leadtools.Codecs.X, Version=...,
        /// Culture=..." is cut at ", Version", gets ".dll" and becomes the relative path
        /// Codecs\Leadtools.Codecs.X.dll. A name without ", Version" gets no extension.
        /// </summary>
        public static System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (!args.Name.StartsWith("Leadtools.Codecs."))
                return null;
            string fileName = args.Name;
            int commaPos = fileName.IndexOf(", Version");
            if (commaPos != -1)
            {
                fileName = fileName.Remove(commaPos);
                fileName += ".dll";
            }            
            fileName = "Codecs\\" + fileName;

            // Only a missing file is turned into a null result; any other load error from LoadFrom
            // propagates to the runtime.
            try
            {
                System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFrom(fileName);
                return assembly;
            }
            catch (FileNotFoundException)
            {
            }
            return null;
        }

        public void SetDBContext(IDBContext dbContext)
        {
            // An existing context is kept unless it has been disposed, as Dispose does, in which
            // case a new one is fetched from dbContext.
            if (this.objectContext == null || this.objectContext.IsDisposed)
                this.objectContext = dbContext.GetObjectContext("PrmImageConverter");
            // The resolver is attached before the codec set and image are created, and Dispose
            // detaches it again.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            // Each call creates a fresh codec set and a PrmImage bound to it, so any image loaded
            // before is replaced by an empty one.
            this.rasterCodecs = new RasterCodecs();
            this.image = new PrmImage(this.rasterCodecs);
        }

        /// <summary>
        /// loads the given Attachment and its image information
        /// <see cref="T:Image.PrmImageUtilities.ImageInformation">ImageInformation Class</see>
        /// </summary>
        /// <param name="attachmentUid">the attachmentUid</param>
        /// <returns>false if the attachment has no content</returns>
        public bool GetImageInformationEx(System.Guid attachmentUid)
        {
            // Any exception from LoadAttachment, such as a missing raw record or an unreadable
            // linked file, propagates to the caller.
            this.attachmentUid = attachmentUid;
            this.LoadAttachment();
            // On empty content it returns false without calling ResetImage, so image and
            // imageInformation keep whatever an earlier call left.
            if (this.rawAttachment.AttachmentContent == null || this.rawAttachment.AttachmentContent.Length == 0)
                return false;
            this.ResetImage();
            return true;
        }

        /// <summary>
        /// Resets the image from the attachment.  This is used to undo modifications 
        /// </summary>
        public void ResetImage()
        {
            // Any decode failure clears imageInformation and is rethrown as ImageException, so
            // callers never keep information about an image that failed to load.
            try
            {
                this.image.SetImage(this.rawAttachment.AttachmentContent);
            }
            catch (Exception ex)
            {
                this.imageInformation = null;
                throw new ImageException("The attachment was not a recognized image", ex);
            }
            // HasInk is true when InkImage holds at least one byte; the linked flag is true when
            // the content size is unset or zero, read from the attachment fields and not from
            // this.linkedAttachment.
            imageInformation = new ImageInformation(this.attachment.AttachmentUid, 
                this.attachmentGroup.AttachmentGroupUid, this.attachmentGroup.Name, image, 
                (this.rawAttachment.InkImage != null && this.rawAttachment.InkImage.Length > 0),
                (!this.attachment.AttachmentContentSizeNull.HasValue || this.attachment.AttachmentContentSize == 0));
        }


        /// <summary>
        /// Page numbers start at 1, matching the 1..PageCount loops elsewhere in this class.
        /// </summary>
        public byte[] GetFullImage(int page)
        {            
            return this.image.GetImage(page);
        }

        /// <summary>
        /// Gets an image that is scaled according to the height and width properties   
        /// </summary>
        /// <param name="page">the page number of the image to scale</param>
        /// <param name="width">the width</param>
        /// <param name="height">the height</param>
        /// <returns>a byte[] with the scaled image</returns>
        public byte[] GetScaledImage(int page, int width, int height)
        {
            // Keeps the current image format and only changes the output dimensions.
            return this.image.GetImage(page, this.image.ImageFormat, width, height); 
        }

        /// <summary>
        /// Gets the thumbnail 
        /// </summary>
        /// <param name="page">the page of the image to return</param>
        /// <returns>a byte[] with the thumbnail</returns>
        public byte[] GetThumbnailImage(int page)
        {
            return this.image.GetThumbnail(page);
        }
   
        /// <summary>
        /// Converts the image.  Note
        /// <br>You need to call SaveChanges after ConvertImageEx if you want to save the changes</br>
        /// <br>GetImageInformation will give the latest information after convert is called</br>
        /// </summary>
        /// <param name="horizontalResolution">the horizontal resolution of the image</param>
        /// <param name="verticalResolution">the vertical resolution of the image</param>
        /// <param name="bitsPerPixel">the bits per pixel of the image</param>
        /// <param name="outputType">the output type</param>
        /// <param name="imageFormat">the image format</param>
        public void ConvertImageEx(int horizontalResolution, int verticalResolution, int bitsPerPixel,            
            ImageOutputTypes outputType, ImageFormats imageFormat, int rotation, ImageFlip flip)
        {
            // Stays null unless a native multi-page image with more than one page is being
            // converted to a format without native multi-page support; in that case each page is
            // kept as its own byte array.
            List<byte[]> pages = null;
            // Append collects every page in one stream for formats that hold many pages; Replace
            // clears the stream before each page and saves that page on its own.
            CodecsSavePageMode savePageMode = PrmImage.SupportsNativeMultiPage(imageFormat) ? CodecsSavePageMode.Append : CodecsSavePageMode.Replace;
            using (MemoryStream stream = new MemoryStream())
            {
                // if this is multi-page we need to save as a list of separate images
                if (!PrmImage.SupportsNativeMultiPage(imageFormat) && PrmImage.SupportsNativeMultiPage(this.image.ImageFormat) && this.image.PageCount > 1)
                    pages = new List<byte[]>();

                // A zero resolution, zero rotation, ImageFlip.None and a matching bit depth each
                // leave that step out for the page.
                for (int i = 1; i <= this.image.PageCount; i++)
                {
                        using (RasterImage rasterImage = image.GetRasterImage(i))
                {
                        // A width or height of 0 means no resample. Example: horizontalResolution
                        // 200 on a 300 dpi page 2550 wide gives width 200/300*2550 = 1700 and
                        // keeps the height; adding verticalResolution 200 on a height of 3300
                        // gives 2200.
                        int width = 0;
                        int height = 0;
                        if (horizontalResolution != 0 && horizontalResolution != rasterImage.XResolution)
                        {
                            width = Convert.ToInt32((double)horizontalResolution / (double)rasterImage.XResolution * (double)rasterImage.Width);
                            // The new resolution is written before SizeCommand runs, so the saved
                            // page carries the requested dpi together with the resampled size.
                            rasterImage.XResolution = horizontalResolution;
                            height = rasterImage.Height;
                        }
                        if (verticalResolution != 0 && verticalResolution != rasterImage.YResolution)
                        {
                            height = Convert.ToInt32((double)verticalResolution / (double)rasterImage.YResolution * (double)rasterImage.Height);
                            rasterImage.YResolution = verticalResolution;
                            if (width == 0)
                                width = rasterImage.Width;
                        }
                        // resample the image
                        if (width > 0 && height > 0)
                        {
                            SizeCommand sizeCommand = new SizeCommand(width, height, RasterSizeFlags.None);
                            sizeCommand.Run(rasterImage);
                        }
                        // flip the image
                        if (flip != ImageFlip.None)
                        {
                            // The constructor gets false only for FlipVertical, so every other
                            // non-None flip value takes the true branch.
                            FlipCommand flipCommand = new FlipCommand(flip != ImageFlip.FlipVertical);
                            flipCommand.Run(rasterImage);
                        }
                        // rotate the image
                        if (rotation != 0)
                        {
                            RotateCommand rotateCommand = new RotateCommand();
                            // RotateCommand takes the angle in hundredths of a degree, so a
                            // rotation of 90 becomes 9000.
                            rotateCommand.Angle = rotation * 100;
                            rotateCommand.Run(rasterImage);
                        }
                        // if grayscale convert to grayscale but not with black and white                                        
                        if (rasterImage.GrayscaleMode == RasterGrayscaleMode.None
                            && (outputType == ImageOutputTypes.GrayScale || outputType == ImageOutputTypes.BlackAndWhite))
                        {
                            // This overwrites the bitsPerPixel argument, so every later page and
                            // the color resolution step below also use 8, or 1 for black and
                            // white.
                            bitsPerPixel = 8;
                            GrayscaleCommand grayscaleCommand = new GrayscaleCommand(bitsPerPixel);
                            grayscaleCommand.Run(rasterImage);
                        }

                        // if black and white then just use 1
                        if (outputType == ImageOutputTypes.BlackAndWhite &&
                            rasterImage.BitsPerPixel != 1)
                            bitsPerPixel = 1;

                        // adjust the color resolution                                        
                        if (bitsPerPixel != rasterImage.BitsPerPixel)
                        {
                            ColorResolutionCommand colorResCommand = new ColorResolutionCommand();
                            colorResCommand.BitsPerPixel = (outputType == ImageOutputTypes.BlackAndWhite) ? 1 : bitsPerPixel;
                            if (outputType == ImageOutputTypes.BlackAndWhite)
                                colorResCommand.PaletteFlags = ColorResolutionCommandPaletteFlags.Fixed;
                            colorResCommand.Run(rasterImage);
                        }
                        // The target format is worked out again for each page from the same
                        // imageFormat argument.
                        RasterImageFormat format = PrmImage.ConvertImageFormat(imageFormat);
                        
                        // set the image
                        if (savePageMode == CodecsSavePageMode.Replace)
                            stream.SetLength(0);
                        // In Replace mode each page is written as page 1 of its own stream; in
                        // Append mode page i is added to the shared stream.
                        this.rasterCodecs.Save(rasterImage, stream, format, rasterImage.BitsPerPixel, 1, 1, (savePageMode == CodecsSavePageMode.Replace) ? 1 : i, savePageMode);
                        // In Replace mode without a pages list, each converted page goes straight
                        // back into the image at position i.
                        if (pages != null)
                            pages.Add(stream.ToArray());
                        else if (savePageMode == CodecsSavePageMode.Replace)
                            this.image.SetImage(i, stream.ToArray());
                    }
                }
                // The whole image is swapped only after the loop, because pages are still read
                // from it while the loop runs.
                if (pages != null)
                    this.image.SetImage(pages.ToArray());
                else if (savePageMode == CodecsSavePageMode.Append)
                    this.image.SetImage(stream.ToArray());
            }
            // Refreshes the size, page count and properties so GetImageInformation and SaveChanges
            // see the converted format.
            this.imageInformation.LoadData(this.image);
        }

        /// <summary>
        /// Always reloads and resets the image first, so edits made earlier in the session are
        /// dropped before the conversion.
        /// </summary>
        public void ConvertImage(Guid attachmentUid, IPrmImageProperties imageProperties)
        {
            this.attachmentUid = attachmentUid;
            this.LoadAttachment();

            // get the image
            this.ResetImage();

            // convert the image
            ConvertImageEx(imageProperties.HorizontalResolution, imageProperties.VerticalResolution, imageProperties.BitsPerPixel,
                   imageProperties.OutputType, imageProperties.ImageFormat, 0, ImageFlip.None);            
            // For a file-linked attachment, AttachmentContentSize is the file length set by
            // LoadAttachment. Throwing here skips SaveChanges, so nothing is committed and the
            // enlarged image stays only in memory.
            if (this.image.Length > this.attachment.AttachmentContentSize)
                throw new WarningException("The image was not converted because the length of " + this.image.Length.ToString() + " was larger than the original of " + this.attachment.AttachmentContentSize.ToString(), this.attachmentGroup.AttachmentGroupUid);

            // Save The Changes
            this.SaveChanges();
   
        }

        /// <summary>
        /// Rotates every page of the image and saves the changes.
        /// </summary>
        /// <param name="attachmentUid"></param>
        /// <param name="rotationOption"></param>
        public void RotateImage(Guid attachmentUid, RotationOption rotationOption)
        {
            // Reloads and resets first, so the rotation is applied to the stored content and not
            // to any unsaved conversion.
            this.attachmentUid = attachmentUid;
            this.LoadAttachment();

            // get the image
            this.ResetImage();

            List<byte[]> pages = null;
            using (MemoryStream stream = new MemoryStream())
            {
                // With more than one page, each rotated page is kept as its own byte array; a
                // single page uses the last stream contents.
                if (this.image.PageCount > 1)
                    pages = new List<byte[]>();
                for (int i = 1; i <= this.image.PageCount; i++)
                {
                    using (RasterImage rasterImage = image.GetRasterImage(i))
                    {
                        // The integer value of rotationOption is passed as the angle to
                        // RotateViewPerspective.
                        rasterImage.RotateViewPerspective((int)rotationOption);
                        // The stream is cleared for each page, so every page is saved alone in the
                        // original format of the loaded raster image.
                        stream.SetLength(0);
                        this.rasterCodecs.Save(rasterImage, stream, this.image.RasterImage.OriginalFormat, 
                            rasterImage.BitsPerPixel, 1, 1, i, CodecsSavePageMode.Overwrite);
                        if (pages != null)
                            pages.Add(stream.ToArray());
                    }
                }
                if (pages != null)
                    this.image.SetImage(pages.ToArray());
                else
                    this.image.SetImage(stream.ToArray());
            }
            // Save The Changes
            this.SaveChanges();
        }

        /// <summary>
        /// Two paths: a multi-page image whose format has no native multi-page support is split
        /// into one new attachment per page, and the original is deleted; otherwise the existing
        /// attachment is rewritten in place. Either way, all changes are committed by one
        /// objectContext.SaveChanges.
        /// </summary>
        public IImageInformation SaveChanges()
        {                
            // handle multi-page conversion where support is not native
            if (image.PageCount > 1 && !PrmImage.SupportsNativeMultiPage(image.ImageFormat))
            {
                // A group is needed because the new attachments take its uid and attachment type;
                // Guid.Empty is passed because there is no group uid to report.
                if (attachmentGroup == null)
                    throw new WarningException("There was no attachment group so cannot save multiple images", Guid.Empty);

                int displayOrder = 1;

                // If there are multiple attachments in group, order the images at top of the group
                var attachments = attachmentGroup.AttachmentAttachmentGroup.GetSortedList("DisplayOrder",
                    Neo.Core.SortDirection.Descending);
                if (attachments.Count > 0)
                {
                    if (attachments[0].AttachmentUid == attachment.AttachmentUid && attachments.Count > 1)
                        displayOrder = attachments[1].DisplayOrderNull.HasValue ? attachments[1].DisplayOrder + 1 : 1;
                    else
                        displayOrder = 1;
                }

                for (int i = 1; i <= image.PageCount; i++)
                {
                    // Each page becomes its own attachment holding that page's bytes and
                    // thumbnail; file name, notes, strike-out and view mode are copied from the
                    // original.
                    var content = image.GetImage(i);
                    BusinessObject.Attachment newAttachment = objectContext.CreateObject<BusinessObject.Attachment>();
                    newAttachment.AttachmentContentSize = content.Length;
                    // FileType comes from imageInformation, so a TIF format gives content type and
                    // extension ".TIF".
                    newAttachment.AttachmentContentType = "." + imageInformation.FileType;
                    newAttachment.AttachmentGroupUid = attachmentGroup.AttachmentGroupUid;
                    newAttachment.AttachmentTypeUid = attachmentGroup.AttachmentTypeUid;
                    newAttachment.DisplayOrder = displayOrder++;
                    newAttachment.FileDateNull = attachment.FileDateNull;
                    newAttachment.FileExtension = "." + imageInformation.FileType;
                    newAttachment.FileName = attachment.FileNameWithoutExtension + "." + imageInformation.FileType;
                    newAttachment.Name = attachment.Name;
                    newAttachment.Notes = attachment.Notes;
                    newAttachment.StrikeOut = attachment.StrikeOut;
                    newAttachment.StrikeOutNotes = attachment.StrikeOutNotes;
                    newAttachment.ViewMode = attachment.ViewMode;
                    newAttachment.ThumbnailAttachmentContent = image.GetThumbnail(i);
                    newAttachment.ThumbnailAttachmentContentType = ".jpg";
                    newAttachment.RawAttachment.AttachmentContent = content;

                    // When the original has an approval, each new attachment gets a copy that
                    // keeps the approving user and date.
                    var approval = attachment.AttachmentApprovalAttachment;
                    if (approval != null)
                    {
                        BusinessObject.AttachmentApproval newAppoval = objectContext.CreateObject<BusinessObject.AttachmentApproval>(new object[] { newAttachment.AttachmentUid });
                        newAppoval.ApprovedByUserPRMUid = approval.ApprovedByUserPRMUid;
                        newAppoval.ApprovedDate = approval.ApprovedDate;
                    }
                    // imageInformation is pointed at the first new attachment, so the returned
                    // information names a record that still exists after the original is deleted.
                    if (i == 1)
                        imageInformation.AttachmentUid = newAttachment.AttachmentUid;
                }
                // delete the old attachment
                attachment.Delete();
                rawAttachment.Delete();
            }
            else
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    // Saves pages 1..PageCount of the raster image into one stream in its original
                    // format.
                    this.rasterCodecs.Save(image.RasterImage, stream, image.RasterImage.OriginalFormat, image.RasterImage.BitsPerPixel, 
                        1, image.PageCount, 1, CodecsSavePageMode.Append);
                    rawAttachment.AttachmentContent = stream.ToArray();
                    attachment.AttachmentContentSize = rawAttachment.AttachmentContent.Length;
                    attachment.AttachmentContentType = "." + imageInformation.FileType;
                    attachment.FileName = attachment.FileNameWithoutExtension + "." + imageInformation.FileType;
                    attachment.FileExtension = "." + imageInformation.FileType;
                    // Clearing FilePath means the next LoadAttachment reads the content from the
                    // database and not from the linked file.
                    attachment.FilePath = null;

                    // Thumbnail
                    attachment.ThumbnailAttachmentContent = image.Thumbnail;
                    attachment.ThumbnailAttachmentContentType = ".jpeg";
                }
            }

            // Nothing above is stored until this call, including the new attachments, approvals
            // and deletions.
            objectContext.SaveChanges();                        
                
            // Returns the same imageInformation object that GetImageInformation returns, including
            // an AttachmentUid updated by the split path.
            return this.imageInformation;
        }

        /// <summary>
        /// Protected method that loads the attachment
        /// </summary>
        protected void LoadAttachment()
        {
            // get raw attachment object    
            this.rawAttachment = new BusinessObject.RawAttachmentFactory(objectContext).FindObject(this.attachmentUid);
            // check if rawattachment was valid
            if (rawAttachment == null)
                throw new ApplicationException("The raw attachment record for " + attachmentUid.ToString() + " could not be loaded");
            // Looked up with the same uid as the raw attachment; the raw record must exist, or an
            // ApplicationException is thrown before this point.
            this.attachment = new BusinessObject.AttachmentFactory(objectContext).FindObject(this.attachmentUid);

            // Image was stored outside database do a foreground load.  If demand is high, this could be improved by running another thread
            if ((!this.attachment.AttachmentContentSizeNull.HasValue || this.attachment.AttachmentContentSize == 0)
                && !String.IsNullOrEmpty(this.attachment.FilePath))
            {
                // A file-linked attachment is one with no stored size, or size zero, and a
                // non-empty FilePath. Its whole file is read into rawAttachment in memory, and the
                // length is cast to int.
                this.linkedAttachment = true;
                using (FileStream stream = new FileStream(this.attachment.FilePath, FileMode.Open, FileAccess.Read))
                {
                    this.attachment.AttachmentContentSize = (int)stream.Length;
                    this.rawAttachment.AttachmentContent = new byte[stream.Length];
                    stream.Read(this.rawAttachment.AttachmentContent, 0, (int)stream.Length);
                    stream.Close();
                }
            }
            else
                this.linkedAttachment = false;
            // The group is kept for ResetImage, the size check in ConvertImage and the split path
            // in SaveChanges.
            this.attachmentGroup = this.attachment.AttachmentGroup;

        }

        public IImageInformation GetImageInformation()
        {
            // Null until ResetImage succeeds, and reset to null after a failed ResetImage.
            return this.imageInformation;
        }

        /// <summary>
        /// Disposes the codec set, object context and image, and detaches the assembly resolver. A
        /// later SetDBContext creates a new context because the disposed one fails the IsDisposed
        /// check.
        /// </summary>
        public void Dispose()
        {
            // remove the codecs

            if (this.rasterCodecs != null)
                this.rasterCodecs.Dispose();
            if (this.objectContext != null)
                this.objectContext.Dispose();
            if (this.image != null)
                this.image.Dispose();
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        /// <summary>
        /// Static, so the license can be set without creating an instance. It reads an embedded
        /// license resource and passes it, together with a developer key, to
        /// RasterSupport.SetLicense.
        /// </summary>
        public static void UnlockLeadTool()
        {
            using (Stream stream = ResourceLoader.GetEmbeddedResource(typeof(PrmImageUtilities), "Image.Dralano Medical Software Inc-PACSIMG175.lic"))
            {
                RasterSupport.SetLicense(stream, "LEADTOOLS_DEVELOPER_KEY_PLACEHOLDER");
            }
        }

        #region ImageInformation        

        /// <summary>
        /// The returned data set from ConvertImage / GetImageInformation method
        /// </summary>
        [Serializable]
        public class ImageInformation : IImageInformation
        {
            /// <summary>
            /// Values cached by LoadData; they change only when LoadData runs again.
            /// </summary>
            protected PrmImageProperties imageProperties;            
            protected int length;
            protected int width;
            protected int height;
            protected int pageCount;                        
            protected bool hasInk;
            /// <summary>
            /// set to true if the information was retrieved from the file system
            /// </summary>
            protected bool linkedAttachment;
            protected string name;
            protected Guid attachmentUid;
            protected Guid attachmentGroupUid;

            /// <summary>
            /// Name, uids and the ink and linked flags are fixed here; everything else comes from
            /// LoadData.
            /// </summary>
            public ImageInformation(Guid attachmentUid, Guid attachmentGroupUid, string name, PrmImage image, 
                bool hasInk, bool linkedAttachment)
            {
                this.hasInk = hasInk;
                this.linkedAttachment = linkedAttachment;
                this.name = name;
                this.attachmentUid = attachmentUid;
                this.attachmentGroupUid = attachmentGroupUid;
                LoadData(image);
            }

            /// <summary>
            /// Length and page count cover the whole image, but format, bit depth, resolutions,
            /// size and output type are read from page 1 only. A grayscale page at 1 bit is
            /// BlackAndWhite, any other grayscale page is GrayScale, and a page that is not
            /// grayscale is Color.
            /// </summary>
            public void LoadData(PrmImage image)
            {
                this.length = image.Length;
                this.pageCount = image.PageCount;

                // when we look at the basic information assume all pages are the same
                using (RasterImage rasterImage = image.GetRasterImage(1))
                {                    
                    this.imageProperties = new PrmImageProperties();
                    this.imageProperties.ImageFormat = image.ImageFormat;
                    this.imageProperties.BitsPerPixel = rasterImage.BitsPerPixel;
                    this.imageProperties.HorizontalResolution = rasterImage.XResolution;
                    this.imageProperties.VerticalResolution = rasterImage.YResolution;
                    this.width = rasterImage.Width;
                    this.height = rasterImage.Height;
                    if (rasterImage.GrayscaleMode != RasterGrayscaleMode.None)
                        this.imageProperties.OutputType = (rasterImage.BitsPerPixel == 1) ? ImageOutputTypes.BlackAndWhite : ImageOutputTypes.GrayScale;
                    else
                        this.imageProperties.OutputType = ImageOutputTypes.Color;
                }
            }

            public int Height
            {
                get { return this.height; }
            }

            public int Width
            {
                get { return this.width; }
            }

            public int Length
            {
                get { return this.length; }
            }

            public int PageCount
            {
                get { return this.pageCount; }
            }

            /// <summary>
            /// Used by SaveChanges to build file names, extensions and content types, each with a
            /// leading dot.
            /// </summary>
            public string FileType
            {
                get
                {
                    if (this.imageProperties.ImageFormat == ImageFormats.TIF)
                        return "TIF";
                    else
                        return this.imageProperties.ImageFormat.ToString();
                }
            }

            public IPrmImageProperties ImageProperties
            {
                get
                {
                    return this.imageProperties;
                }
            }

            public bool HasInk
            {
                get { return this.hasInk; }
            }

            public bool LinkedAttachment
            {
                get { return this.linkedAttachment; }
            }

            public string Name
            {
                get { return this.name; }
            }

            /// <summary>
            /// The setter is used by SaveChanges to point at the first attachment created when
            /// pages are split.
            /// </summary>
            public Guid AttachmentUid
            {
                set { this.attachmentUid = value; }
                get { return this.attachmentUid; }
            }

            public Guid AttachmentGroupUid
            {
                get { return this.attachmentGroupUid; }
            }
        }
        #endregion

        /// <summary>
        /// Marked Serializable and given the serialization constructor below, so the exception can
        /// be serialized with its message and inner exception.
        /// </summary>
        [Serializable]
        public class ImageException : ApplicationException
        {
            public ImageException(string message) : base(message)
            {}

            public ImageException(string message, Exception innerException) : base(message, innerException) {}

            public ImageException(
                System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context)
                : base(info, context)
            {}
        }
    }
}

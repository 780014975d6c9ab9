namespace DictaRouterInterface
{
    /// <summary>
    /// Interface to a QR Code 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class AbstractQRCode<T>
    {
        /// <summary>
        /// The matrix every renderer draws from; it is set once by the constructor.
        /// </summary>
        protected QRCodeData qrCodeData;

        /// <summary>
        /// Returns graphical type with a size measured in pixels per module, which you can decide. 
        /// </summary>
        /// <param name="pixelsPerModule"></param>
        /// <returns></returns>
        public abstract T GetGraphic(int pixelsPerModule);

        /// <summary>
        /// The data is stored as given, so every GetGraphic call renders from this same instance.
        /// </summary>
        protected AbstractQRCode(QRCodeData data)
        {
            this.qrCodeData = data;
        }
    }
}

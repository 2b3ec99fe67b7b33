// Stand-in for Acr.BarCodes' portable types: the reader interface, its result and configuration.
namespace Acr.BarCodes
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public enum BarCodeFormat
    {
        AZTEC,
        CODABAR,
        CODE_128,
        CODE_39,
        CODE_93,
        DATA_MATRIX,
        EAN_13,
        EAN_8,
        ITF,
        PDF_417,
        QR_CODE,
        UPC_A,
        UPC_E
    }

    /// <summary>
    /// This stub keeps only the format list, while the library's read configuration also carries
    /// scanner options such as front camera, torch and try-harder.
    /// </summary>
    public class BarCodeReadConfiguration
    {
        public static BarCodeReadConfiguration Default { get; set; } = new BarCodeReadConfiguration();

        public List<BarCodeFormat> Formats { get; set; } = new List<BarCodeFormat>();
    }

    public class BarCodeResult
    {
        public BarCodeResult(string code, BarCodeFormat format)
        {
            Success = code != null;
            Code = code;
            Format = format;
        }

        public bool Success { get; private set; }
        public string Code { get; private set; }
        public BarCodeFormat Format { get; private set; }
    }

    public interface IBarCodes
    {
        Task<BarCodeResult> Read(BarCodeReadConfiguration config = null, CancellationToken cancelToken = default(CancellationToken));
    }
}

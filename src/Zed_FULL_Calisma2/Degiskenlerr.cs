namespace Zed_FULL_Calisma2
{
    /// <summary>
    /// All fields are static, so every screen shares one copy, and values persist for the process
    /// lifetime unless reassigned.
    /// </summary>
    public class Degiskenlerr
    {
        /// <summary>
        /// Each buffer is fixed at 65536 bytes; any index of 65536 or above throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static byte[] degisen_deger = new byte[65536]; // Değişen verinin tutulduğu dizi
        public static byte[] degisen_deger2 = new byte[65536]; 
        public static byte[] sabit_deger = new byte[65536]; // Sabit byte diziler
        public static string silindi_mi = ""; // Ctrl-x "calisti" olarak set edilir calisti olursa ctrl-v paste calismaz
        public static string test_verisi = "FFCCBB"; // Verinin fragment ederken lazım olan bölümü
        public static int degisen_deger2Sayac = 0; // Değiştirilen verilerin karşılaştırıldığı yer
        public static string paste_yapildi_mi = ""; // paste yapilinca ctrl-x calisti ozelligi kapanir
        public static int deger_boyutu = 0; // string bir degerin byte dizisinin boyutu depolanıyor 
        public static string ileri_butonu_kapat = ""; // ileri yapıldığı zaman fragment etmesin diye bunu kullanıyorum
        public static string parcala = ""; // ileriye basılıncaki işlemsayısı fazla olunca gene kaldığı yerden devam edebilsin diye
        public static string parcala_geri_basti = ""; // geri basılınca işlemlere devam edebilsin diye
        public static string kopya_yapildi_mi = "";
        public static string geri_butonu_kapat = ""; // geri basılınca ileri yapılmasın diye 
        
    }
}

using System.Windows;
using System.Collections.ObjectModel;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FileManager;
using System.Windows.Data;
using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    // it is the DataSource of Binding for the Printing Info display.
    public class PrintInfoDataSource : DependencyObject
    {
        #region constructor.

        // constructor.
        public PrintInfoDataSource()
        {
            // Init runs in the constructor, so the collection is never null for bindings made
            // after construction.
            Init();
        }

        #endregion

        #region PrintInfoDataSources.
        // it is the list of RulyPrice. the RulyPrice must as the DataSource of binding for the UI display. 
        public ObservableCollection<RulyPrice> RulyPricesCollection
        {
            get { return (ObservableCollection<RulyPrice>)GetValue(RulyPricesCollectionProperty); }
            set { SetValue(RulyPricesCollectionProperty, value); }
        }
        public static readonly DependencyProperty RulyPricesCollectionProperty =
            DependencyProperty.Register("RulyPricesCollection", typeof(ObservableCollection<RulyPrice>), typeof(PrintInfoDataSource), new PropertyMetadata(null));


        // it is the Photo paper type description.
        public string PhotoPaper
        {
            get { return (string)GetValue(PhotoPaperPropty); }
            set { SetValue(PhotoPaperPropty, value); }
        }
        public static readonly DependencyProperty PhotoPaperPropty =
            DependencyProperty.Register("PhotoPaper", typeof(string), typeof(PrintInfoDataSource), new FrameworkPropertyMetadata(""));

        // it is the total price. 
        public string TotalPrice
        {
            get { return (string)GetValue(TotalPriceProperty); }
            set { SetValue(TotalPriceProperty, value); }
        }
        public static readonly DependencyProperty TotalPriceProperty =
            DependencyProperty.Register("TotalPrice", typeof(string), typeof(PrintInfoDataSource), new FrameworkPropertyMetadata("0"));
        #endregion
        
        #region methods.

        // initialize this data source.
        private void Init()
        {
            // Resolved through the localized string table, so the text follows the UI language.
            PhotoPaper = PhoebeGlobalUtil.GetStringByID("SID_Print_UnitPrice_Fuji");

            RulyPricesCollection = new ObservableCollection<RulyPrice>();
        }

        #endregion
    }

    // it is the dependency object for the business Binding to UI. it stores the business logic information.
    public class RulyPrice : DependencyObject
    {
        #region dependency properties.

        // it is the ruly-type description.
        public string Ruly
        {
            get { return (string)GetValue(RulyProperty); }
            set { SetValue(RulyProperty, value); }
        }
        public static readonly DependencyProperty RulyProperty =
            DependencyProperty.Register("Ruly", typeof(string), typeof(RulyPrice), new FrameworkPropertyMetadata(""));

        // it is the yuan-paper.
        public string PaperPrice
        {
            get { return (string)GetValue(PaperPriceProperty); }
            set { SetValue(PaperPriceProperty, value); }
        }
        public static readonly DependencyProperty PaperPriceProperty =
            DependencyProperty.Register("PaperPrice", typeof(string), typeof(RulyPrice), new FrameworkPropertyMetadata("0.45"));

        // it is the count of paper.
        public string Count
        {
            get { return (string)GetValue(CountProperty); }
            set { SetValue(CountProperty, value); }
        }
        public static readonly DependencyProperty CountProperty =
            DependencyProperty.Register("Count", typeof(string), typeof(RulyPrice), new FrameworkPropertyMetadata("0"));

        // it is the price. 
        public string TotalPricePerRuly
        {
            get { return (string)GetValue(TotalPricePerRulyProperty); }
            set { SetValue(TotalPricePerRulyProperty, value); }
        }
        public static readonly DependencyProperty TotalPricePerRulyProperty =
            DependencyProperty.Register("TotalPricePerRuly", typeof(string), typeof(RulyPrice), new FrameworkPropertyMetadata("0"));

        // it must be per zhang per Yuan. 
        public string YuanPerZhangDisplay
        {
            get { return (string)GetValue(YuanPerZhangDisplayProperty); }
            set { SetValue(YuanPerZhangDisplayProperty, value); }
        }
        public static readonly DependencyProperty YuanPerZhangDisplayProperty =
            DependencyProperty.Register("YuanPerZhangDisplay", typeof(string), typeof(RulyPrice), new FrameworkPropertyMetadata(PhoebeGlobalUtil.GetStringByID("SID_Print_YuanPerSheet")));

        // it must be Zhang.
        public string ZhangDisplay
        {
            get { return (string)GetValue(ZhangDisplayProperty); }
            set { SetValue(ZhangDisplayProperty, value); }
        }
        public static readonly DependencyProperty ZhangDisplayProperty =
             DependencyProperty.Register("ZhangDisplay", typeof(string), typeof(RulyPrice), new FrameworkPropertyMetadata(PhoebeGlobalUtil.GetStringByID("SID_Public_Sheet")));

        // it must be Yuan. 
        public string YuanDisplay
        {
            get { return (string)GetValue(YuanDisplayProperty); }
            set { SetValue(YuanDisplayProperty, value); }
        }
        public static readonly DependencyProperty YuanDisplayProperty =
            DependencyProperty.Register("YuanDisplay", typeof(string), typeof(RulyPrice), new FrameworkPropertyMetadata(PhoebeGlobalUtil.GetStringByID("SID_Print_Yuan")));
        #endregion

        // it is the paper size information.
        public PhotoSize Size;
    }
}

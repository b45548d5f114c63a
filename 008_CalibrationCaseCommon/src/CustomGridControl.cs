/*
 * A DevExpress GridControl subclass that turns off the data controller's
 * keep-focused-row-on-update flag after each synchronization request. Both constructors subscribe
 * to ItemsSourceChanged.
 */
using DevExpress.Data;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.Native;

namespace CalibrationCaseCommon
{
    public class CustomGridControl : GridControl
    {
        public CustomGridControl()
        {
            ItemsSourceChanged += OnItemsSourceChanged;
        }

        public CustomGridControl(IDataControlOriginationElement dataControlOriginationElement) : base(dataControlOriginationElement)
        {
            ItemsSourceChanged += OnItemsSourceChanged;
        }

        private void OnItemsSourceChanged(object sender, ItemsSourceChangedEventArgs itemsSourceChangedEventArgs)
        {
        }

        protected override void RequestSynchronizationCore()
        {
            // This override runs on every synchronization request. The flag is set after the base
            // work, so the grid does not keep the focused row across data updates.
            base.RequestSynchronizationCore();

            (DataController as BaseGridController).KeepFocusedRowOnUpdate = false;
        }
    }
}

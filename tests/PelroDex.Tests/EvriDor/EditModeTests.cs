/*
 * Checks which page settings leave a detail page editable: the synced and originated-on-device
 * rules, a ReadOnlyIf expression evaluated on the record, and add-only menu access.
 */
using EvriDor;
using EvriDor.DataModel;
using EvriDor.UI;
using Xunit;

namespace PelroDex.Tests.EvriDor
{
    public class EditModeTests
    {
        /// <summary>
        /// A minimal record type that gives ReadOnlyIf a Closed property to test.
        /// </summary>
        class Record : MIVATIXBusinessObject
        {
            public bool Closed { get; set; }
        }

        /// <summary>
        /// Binds the record to the page and asks the shared utility for the page's edit mode.
        /// </summary>
        static bool EditMode(MIVATIXDetailPage page, Record record)
        {
            page.BusinessObject = record;
            return MIVATIXUtility.DetermineEditModeForContainer(page);
        }

        [Fact]
        public void EachReadOnlyRuleTurnsEditingOff()
        {
            // SyncStatus "1" marks a record not yet sent and "0" one that is synced, as the
            // assertions below rely on.
            var unsent = new Record { SyncStatus = "1", OriginatedOnDevice = true };
            var synced = new Record { SyncStatus = "0" };

            Assert.True(EditMode(new MIVATIXDetailPage(), synced));
            Assert.False(EditMode(new MIVATIXDetailPage { ReadOnlyIfSynced = true }, synced));
            Assert.False(EditMode(new MIVATIXDetailPage { ReadOnlyUnlessOriginatedOnDevice = true }, synced));
            Assert.True(EditMode(new MIVATIXDetailPage { ReadOnlyUnlessOriginatedOnDevice = true, ReadOnlyIfSynced = true }, unsent));
            Assert.False(EditMode(new MIVATIXDetailPage { ReadOnlyIf = "Closed == 1" }, new Record { Closed = true }));
            Assert.True(EditMode(new MIVATIXDetailPage { ReadOnlyIf = "Closed == 1" }, new Record { Closed = false }));

            // Add-only access edits a record until it is sent.
            var addOnly = new MIVATIXMenuAccess { CanAdd = true };
            Assert.True(EditMode(new MIVATIXDetailPage { MenuAccessPermissions = addOnly }, unsent));
            Assert.False(EditMode(new MIVATIXDetailPage { MenuAccessPermissions = addOnly }, synced));
        }
    }
}

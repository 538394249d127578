/*
 * Declares internal processing of packages, either for a whole scan or for a single file in it;
 * INotificationOperator has the same two signatures, so an operator can pass such calls straight
 * through.
 */
using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Entities;
using Jalridex.Mddso.MdcsCommon;
using Jalridex.Mddso.Notifications.EventBus.Models;
using Jalridex.Mddso.Notifications.Factories;
using Jalridex.Mddso.Notifications.Models;
using Jalridex.Mddso.Notifications.Smtp;
using Microsoft.Extensions.Options;
using Mddso.Common.Data.Entities.ExtendedEntities;
using Mddso.Common.Events.ReEncryption;
using Mddso.Common.Models;
using MimeKit;
using jalridex.mdss.core.infrastructure;
using jalridex.mdss.eventbus.common;
using Jalridex.Mddso.Notifications.Helpers;
using Jalridex.Mddso.Notifications.Services.Interfaces;
using MimeHeaders = Jalridex.Mddso.Notifications.EventBus.Constants.MimeHeaders;

namespace Jalridex.Mddso.Notifications.Handlers.Interfaces;

internal interface IPackagesHandler
{
    Task ProcessPackages(ScanComposite scan, CancellationToken cancellationToken);
    /// <summary>
    /// The file-level call takes the owning ScanComposite along with the file.
    /// </summary>
    Task ProcessPackage(FileWithScanResult file, ScanComposite scan, CancellationToken cancellationToken);
}

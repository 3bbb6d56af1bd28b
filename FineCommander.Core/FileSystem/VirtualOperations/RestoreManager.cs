/*
 * Creates, loads and rolls back restore points, each bound to a virtual operation queue, a queue
 * id and a restore path.
 */
using System;
using FineCommander.Core.FileSystem.Collections;

namespace FineCommander.Core.FileSystem.VirtualOperations
{
    public class RestoreManager
    {
        public RestorePoint CreateRestorePoint(VirtualOperationQueue queue, Guid virtualQueueId, string restorePath,
                                               bool saveConfig)
        {
            var restorePoint = new RestorePoint(queue, virtualQueueId, restorePath);
            // Create runs before the point is returned, with saveConfig passed through unchanged.
            restorePoint.Create(saveConfig);
            return restorePoint;
        }

        public RestorePoint LoadRestorePoint(VirtualOperationQueue queue, Guid virtualQueueId, string restorePath,
                                               bool saveConfig)
        {
            // Only constructs the point; Create is not called here.
            return new RestorePoint(queue, virtualQueueId, restorePath);
        }

        public void Restore(RestorePoint restorePoint, VirtualOperation operation)
        {
            if (restorePoint == null)
            {
                throw new ArgumentNullException("restorePoint");
            }

            if (operation == null)
            {
                throw new ArgumentNullException("operation");
            }

            // Both arguments are checked first, so a null throws ArgumentNullException before any
            // rollback starts.
            restorePoint.Rollback(operation);
        }
    }
}

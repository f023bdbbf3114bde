/*
 * Interface with one method that builds a BMDevice from a name and an id.
 */
using System;

namespace ObtaNo.Devices {
    public interface IDeviceFactory {

        BMDevice NewDevice(String name, String id);

    }
}

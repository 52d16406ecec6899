# Stand-in for the PSAppDeployToolkit module manifest: GarvoMex reads the toolkit version from it.
# Put the PSAppDeployToolkit module of this version in this folder to run the deployment.
@{
    ModuleVersion = '4.1.0'
    Description = 'PSAppDeployToolkit'
}

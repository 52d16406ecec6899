# Stand-in for the PSAppDeployToolkit 3 main script: GarvoMex reads the toolkit version from it.
# Put the AppDeployToolkit folder of this version here to run the deployment.
[version]$appDeployMainScriptVersion = [version]'3.10.2'
